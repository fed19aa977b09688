/*
 * A message posted by a user: the author's name and picture, the text, a creation time kept as a
 * string, and any attached pictures, each of which has its own ID and URL.
 */
using System;
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api 
{

    public class ApiUserMessage
    {
        public int Id { get; set; }
        public String Author { get; set; }
        public String AuthorPictureUri { get; set; }
        public String Message { get; set; }
        public String CreationDateTime { get; set; }
        public List<ApiUserMessagePicture> Pictures { get; set; }
    }

    public class ApiUserMessagePicture
    {
        public int Id { get; set; }
        public String PictureUrl { get; set; }
    }
}   
