/*
 * A named activity group with its creation time, kept both as a DateTime and as a preformatted
 * string.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    public class ApiActivityGroup
    {
        public int ID { get; set; }
        public String Name { get; set; }
        public DateTime CreationDateTime { get; set; }
        public String CreationDateTimeStr { get; set; }
    }
}
