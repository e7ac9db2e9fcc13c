using System;
using PdfSharpCore.Drawing;

namespace PredictionPDFExport.Template
{
    using Interfaces;
    using PredictionPDFExport.Constants;

    class SummaryPDF : ISummaryPDF
    {
        public int TemplateWidth => NumberConstants.THIRTEEN_ELEVEN;

        public (string, XPoint) TitleLabel => ("PREDICTION", new XPoint(NumberConstants.ONE_HUNDRED, NumberConstants.ZERO));
        public (string, XPoint) SubTitleLabel => ("Mechanical Data Export", new XPoint(102.0, NumberConstants.SIXTY));
        public (string, XPoint) ProjectNameLabel => ("Project Name", new XPoint(500, 12));
        public XPoint ProjectNameValuePoint => new XPoint(500.0, 35.0);
        public (string, XPoint) DateLabel => ("Date", new XPoint(835, 12));
        public XPoint DateValuePoint => new XPoint(835.0, 35.0);
        public (string, XPoint) DescriptionLabel => ("Description", new XPoint(0, 150));
        public XRect DescriptionValueRect => new XRect(0, 185, NumberConstants.NINE_FIFTY_FOUR, NumberConstants.ONE_HUNDRED_FIVE);
        public (string, XPoint) SystemGroupLabel => ("System Groups", new XPoint(NumberConstants.ZERO, 285));
        /// <summary>
        /// Header band runs from y 325 to 357; the column labels at y 326 sit inside it, at x 15,
        /// 400 and 750.
        /// </summary>
        public XRect SystemGroupHeaderRect => new XRect(NumberConstants.ZERO, 325, 954, 32);
        public (string, XPoint) NameLabel => ("Name", new XPoint(15, 326));
        public (string, XPoint) TypeLabel => ("Type", new XPoint(400, 326));
        public (string, XPoint) NoOfArrayPositionLabel => ("No. Arrays/Positions", new XPoint(750, 326));

        public XRect RectCopyright => new XRect(0, 1338, 950, NumberConstants.FOUR);

        public int RowHeight => NumberConstants.THIRTY;
    }
}
