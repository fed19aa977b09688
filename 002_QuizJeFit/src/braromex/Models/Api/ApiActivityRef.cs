/*
 * Short summary of an activity for lists: its id, name, distance, whether registration is needed,
 * and its typed activity kind.
 */
namespace quizjefit.braromex.Models.Api
{
    
    public class ApiActivityRef
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public double Distance { get; set; }

        public bool NeedsRegistration { get; set; }

        public ApiActivityType ActivityType { get; set; }
    }
}
