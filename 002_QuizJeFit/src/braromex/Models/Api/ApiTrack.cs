/*
 * A named route with a description, its coordinate points as double arrays, a center point and
 * bounds.
 */
using System;
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
    
    public class ApiTrack
    {
        public string Name { get; set; }

        public String Description { get; set; }

        public List<Double[]> Coordinates { get; set; }

        public Double[] Center { get; set; }

        public Double[] Bounds { get; set; }
    }
}
