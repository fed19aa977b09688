/*
 * Describes one quiz exercise: its sequence number and description cards, how the answer is
 * entered (keyboard input, multiple choice or choosing from a key set), the time limit, maximum
 * points, whether points are fixed, and the solution, suggestion and solution description texts.
 */
using System;
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
   

    public class ApiExercise
    {
        public int ID { get; set; }
        public int SeqNr { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }

        public enum ResponseOption { KeyboardInput, MultipleChoice, ChooseFromKeySet };
        public String Title { get; set; }
        public List<ApiDescriptionCard> DescriptionCards { get; set; }
        public ResponseOption RespOption { get; set; }
        public List<String> MultipleChoices { get; set; }
        public int MaxResponseSeconds { get; set; }
        public int MaxPoints { get; set; }
        public bool GivesFixedPoints { get; set; }
        public String Solution { get; set; }
        public String Suggestion { get; set; }
        public String Keys { get; set; }
        public String SolutionDescription { get; set; }

    }
}
