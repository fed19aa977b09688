/*
 * A point in an activity, with its coordinate array, a circle radius tied to enabling it,
 * description cards, and the exercises that belong to it.
 */
using System;
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
    
    public class ApiLocation
    {
        public int ID { get; set; }
        public int SeqNr { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public Double[] Coordinate { get; set; }
        public Double EnableCircleRadius { get; set; }
        public List<ApiDescriptionCard> DescriptionCards { get; set; }
        public List<ApiExercise> Exercises { get; set; }

    }
}
