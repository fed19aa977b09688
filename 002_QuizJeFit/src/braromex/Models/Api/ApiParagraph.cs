/*
 * One description paragraph: its content text with a numeric style code.
 */
using System;

namespace quizjefit.braromex.Models.Api
{
    public class ApiParagraph
    {
        public int ID { get; set; }
        public int Style { get; set; }
        public String Content { get; set; }
    }
}
