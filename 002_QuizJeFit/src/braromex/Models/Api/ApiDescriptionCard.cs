/*
 * Groups ApiDescription elements into one card, with an ordering value and separate row counts for
 * portrait and landscape layouts.
 */
using System.Collections.Generic;

namespace quizjefit.braromex.Models.Api
{
    public class ApiDescriptionCard
    {
        public int ID { get; set; }
        public int NrOfRowsPortrait { get; set; }
        public int NrOfRowsLandscape { get; set; }
        public List<ApiDescription> Descriptions { get; set; }
        public int Order { get; set; }
    }
}
