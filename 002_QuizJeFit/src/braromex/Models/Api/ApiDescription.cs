/*
 * One description element: text with a numeric style code, an optional image with its width factor
 * and aspect ratio, and an Order value that places it among its siblings.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    public class ApiDescription
    {
        public int ID { get; set; }
        public String Text { get; set; }
        public int TextStyle { get; set; }
        public String ImageFileName { get; set; }
        public String ImageUrl { get; set; }
        public double WidthFactor { get; set; }
        public double ImageAspectRatio { get; set; }
        public int Order { get; set; }
    }
}
