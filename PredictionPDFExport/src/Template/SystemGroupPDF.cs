/*
 * Fixed layout for the system-groups listing page. It uses the same Name, Type and No.
 * Arrays/Positions columns as the summary page, but the header band sits at y 125 instead of 325,
 * under the project name.
 */
using System;
using PdfSharpCore.Drawing;
using PredictionPDFExport.Interfaces;
using PredictionPDFExport.Constants;

namespace PredictionPDFExport.Template
{
    class SystemGroupPDF : ISystemGroupPDF
    {
        public (string, XPoint) ProjectNameLabel { get { return ("Project Name", new XPoint(NumberConstants.ZERO, NumberConstants.ZERO)); } }
        public XPoint ProjectNameValuePoint { get { return new XPoint(NumberConstants.ZERO, NumberConstants.TWENTY); } }
        public (string, XPoint) SystemGroupLabel { get { return ("System Groups", new XPoint(NumberConstants.ZERO, NumberConstants.EIGHTY_FIVE)); } }
        /// <summary>
        /// Band spans y 125 to 157; the column labels at y 126 fall inside it.
        /// </summary>
        public XRect SystemGroupHeaderRect => new XRect(NumberConstants.ZERO, 125, 954, 32);
        public (string, XPoint) NameLabel => ("Name", new XPoint(NumberConstants.FIFTEEN, 126));
        public (string, XPoint) TypeLabel => ("Type", new XPoint(NumberConstants.FOUR_HUNDRED, 126));
        public (string, XPoint) NoOfArrayPositionLabel => ("No. Arrays/Positions", new XPoint(NumberConstants.SEVEN_FIFTY, 126));

        public int RowHeight => NumberConstants.THIRTY;
        public XRect RectCopyright => new XRect(0, 1338, 950, NumberConstants.FOUR);
        public int TemplateWidth => NumberConstants.THIRTEEN_ELEVEN;
    }
}
