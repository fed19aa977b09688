/*
 * Points earned on one exercise, linked to it by ExerciseID.
 */
namespace quizjefit.braromex.Models.Api
{
    public class ApiScore
    {
        public int ID { get; set; }
        public int ExerciseID { get; set; }
        public int Amount { get; set; }
    }
}
