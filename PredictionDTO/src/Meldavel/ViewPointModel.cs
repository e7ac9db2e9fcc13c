/*
 * Holds front and top lists of view points, both starting empty, and clones them element by
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PredictionDTO.Meldavel
{
    public class ViewPointModel : ICloneable
    {
        public List<ViewPointInfoModel> Front { get; set; } = new List<ViewPointInfoModel>();
        public List<ViewPointInfoModel> Top { get; set; } = new List<ViewPointInfoModel>();

        public object Clone()
        {
            if (this.Front == null) return new object();
            // Each item is cloned through ViewPointInfoModel.Clone, so the new lists share no view
            // point or point instances with the source.
            return new ViewPointModel
            {
                Front = this.Front.Select(item => (ViewPointInfoModel)item.Clone()).ToList(),
                Top = this.Top.Select(item => (ViewPointInfoModel)item.Clone()).ToList()
            };
        }
    }
}
