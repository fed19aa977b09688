/*
 * Plain classes mirroring a GeoJSON FeatureCollection, with lowercase property names matching the
 * JSON keys.
 */
namespace QuizJeFit.Model
{
    public class GeoInfo
    {
        public string type { get; set; }
        public System.Collections.Generic.List<Feature> features { get; set; }

        public class Feature
        {
            public string type { get; set; }
            public Geometry geometry { get; set; }
            public Properties properties { get; set; }
        }

        public class Geometry
        {
            public string type { get; set; }
            /// <summary>
            /// Typed as object[] because GeoJSON nests coordinate arrays to a different depth per
            /// geometry type.
            /// </summary>
            public object[] coordinates { get; set; }
            public double[] bbox { get; set; }
        }

        public class Properties
        {
            public string type { get; set; }
            public string name { get; set; }
            public string desc { get; set; }
            public string ele { get; set; }
        }
    }

}
