/*
 * Describes a limit indication as an id, an icon class and a tooltip. The tooltip has a heading
 * entry and a list of entries, and each entry pairs an icon class with tooltip text. The entry
 * list starts empty, while the heading starts null.
 */
using System.Collections.Generic;

namespace PredictionDTO.ArrayTemplate
{
    public class LimitIndicationPropertyDTO
    {
        public string Id { get; set; }
        public string IconClass { get; set; }
        public LimitIndicationTooltip Tooltip { get; set; }
    }

    public class LimitIndicationTooltip
    {
        public TooltipData Heading { get; set; }
        public List<TooltipData> TooltipsData { get; set; } = new List<TooltipData>();

    }

    public class TooltipData 
    {
        public string IconClass { get; set; }
        public string Tooltip { get; set; }
    }
}
