/*
 * Abstract base for PDF page generators that draw text, rectangles and images onto one
 * PdfSharpCore XGraphics surface using template coordinates. Every helper maps a template point or
 * rectangle to page space by multiplying by a scale factor computed once in the constructor from
 * the template width, then adding a fixed left and top margin. Subclasses implement Generate and
 * call these helpers in painting order, so later calls draw over earlier ones; all share the same
 * graphics object, fonts and brushes. Text helpers skip null or empty strings, so missing values
 * leave a blank instead of throwing.
 */
using PdfSharpCore.Drawing;
using PdfSharpCore.Drawing.Layout;
using PredictionPDFExport.Interfaces;
using PredictionPDFExport.Models;
using System.IO;
using System.Resources;
using System.Text;

namespace PredictionPDFExport.Generators
{
    internal abstract class AbstractPdfPage : IGeneratePdfPage
    {
        /// <summary>
        /// Margins are added after scaling, so they stay the same size on the page whatever the
        /// template width; TopMY is vertical, TopMX horizontal.
        /// </summary>
        private readonly float TopMY = 20.0f;
        private readonly float TopMX = 40.0f;

        /// <summary>
        /// All fonts use the same family and are built once per page in the constructor; the number
        /// in the name is the point size and a trailing B marks bold.
        /// </summary>
        protected readonly XFont font29;
        protected readonly XFont font15;
        protected readonly XFont font11;
        protected readonly XFont font10;
        protected readonly XFont font10B;
        protected readonly XFont font12Point5;
        protected readonly XFont font9B;
        protected readonly XFont font9;
        protected readonly XFont font7;
        protected readonly XFont font8;
        protected readonly XFont font8B;
        protected readonly XBrush DarkOrangeBrush;
        protected readonly XBrush BackgrounColorBrush;

        private readonly XGraphics _xGraphics;
        private readonly float _scale;
        /// <summary>
        /// Thin light gray pen, used only by the outline-only DrawRect overload.
        /// </summary>
        private XPen pen = new XPen(XColors.LightGray, 0.1);
        /// <summary>
        /// Only sizes the layout box of DrawText and DrawTextMessage; it does not move anything.
        /// </summary>
        private readonly XUnit _pageWidth = 0d;

        private readonly string _fontStyle = "TitilliumWeb";
        protected readonly string PICK_POINT = "Pick Point:";

        protected AbstractPdfPage(XGraphics xGraphics, XUnit pageWidth, ITemplate template)
        {
            // Registers the code page encodings provider with .NET so encodings beyond the
            // built-in Unicode set can be resolved while the PDF is produced.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            font7 = new XFont(_fontStyle, 7, XFontStyle.Regular);
            font8 = new XFont(_fontStyle, 8, XFontStyle.Regular);
            font8B = new XFont(_fontStyle, 8, XFontStyle.Bold);
            font9 = new XFont(_fontStyle, 9, XFontStyle.Regular);
            font9B = new XFont(_fontStyle, 9, XFontStyle.Bold);
            font10 = new XFont(_fontStyle, 10, XFontStyle.Regular);
            font10B = new XFont(_fontStyle, 10, XFontStyle.Bold);
            font11 = new XFont(_fontStyle, 11, XFontStyle.Regular);
            font12Point5 = new XFont(_fontStyle, 12.5, XFontStyle.Regular);
            font15 = new XFont(_fontStyle, 15, XFontStyle.Regular);
            font29 = new XFont(_fontStyle, 29, XFontStyle.Regular);

            _xGraphics = xGraphics;
            _pageWidth = pageWidth;
            // Scale is 0.65 times 1126 divided by the template width, so a 1126-wide template
            // gives 0.65 and a 2252-wide one gives 0.325; with 0.325 a template x of 100 lands at
            // 100 × 0.325 + 40 = 72.5 on the page.
            _scale = 650.0f / 1000.0f * (1126f / template.TemplateWidth);
            DarkOrangeBrush = new XSolidBrush(XColor.FromArgb(243, 68, 23));
            BackgrounColorBrush = new XSolidBrush(XColor.FromArgb(236, 236, 238));

        }

        /// <summary>
        /// Black text anchored at its top-left on the scaled point; the zero-height box only
        /// positions the text, and its width is 20% of the scaled page width.
        /// </summary>
        protected void DrawText(string text, XFont font, XPoint pnt)
        {
            if (!string.IsNullOrEmpty(text))
            {
                _xGraphics.DrawString(text, font, XBrushes.Black, new XRect((pnt.X * _scale) + TopMX, (pnt.Y * _scale) + TopMY, _pageWidth * 0.2 * _scale, 0), XStringFormats.TopLeft);
            }
        }

        /// <summary>
        /// Same placement as the black overload, painted with the caller's brush.
        /// </summary>
        protected void DrawText(string text, XFont font, XPoint pnt, XBrush colorBrush)
        {
            if (!string.IsNullOrEmpty(text))
            {
                _xGraphics.DrawString(text, font, colorBrush, new XRect((pnt.X * _scale) + TopMX, (pnt.Y * _scale) + TopMY, _pageWidth * 0.2 * _scale, 0), XStringFormats.TopLeft);
            }
        }

        /// <summary>
        /// Outline only, with the light gray pen; position and size are both scaled, but margins
        /// are added to the position only.
        /// </summary>
        protected void DrawRect(XRect rect)
        {
            _xGraphics.DrawRectangle(pen, new XRect((rect.X * _scale) + TopMX, (rect.Y * _scale) + TopMY, rect.Width * _scale, rect.Height * _scale));
        }

        /// <summary>
        /// Filled with the given brush and no outline.
        /// </summary>
        protected void DrawRect(XRect rect, XBrush colorBrush)
        {
            _xGraphics.DrawRectangle(colorBrush, new XRect((rect.X * _scale) + TopMX, (rect.Y * _scale) + TopMY, rect.Width * _scale, rect.Height * _scale));
        }

        /// <summary>
        /// Vertically centred and left-aligned; the box is moved 3 page units right after scaling
        /// so text does not sit on the rectangle's left edge.
        /// </summary>
        protected void DrawTextRectLeft(string text, XFont font, XRect rect)
        {
            if (!string.IsNullOrEmpty(text))
            {
                XStringFormat stringFormat = new()
                {
                    LineAlignment = XLineAlignment.Center,
                    Alignment = XStringAlignment.Near
                };
                _xGraphics.DrawString(text, font, XBrushes.Black, new XRect((rect.X * _scale) + TopMX + 3, (rect.Y * _scale) + TopMY, rect.Width * _scale, (rect.Height * _scale)), stringFormat);
            }
        }

        /// <summary>
        /// Right-aligned, but the same 3-unit shift moves the whole box, so the text's right edge
        /// lands 3 units past the scaled rectangle's right edge.
        /// </summary>
        protected void DrawTextRectRight(string text, XFont font, XRect rect)
        {
            if (!string.IsNullOrEmpty(text))
            {
                XStringFormat stringFormat = new()
                {
                    LineAlignment = XLineAlignment.Center,
                    Alignment = XStringAlignment.Far
                };
                _xGraphics.DrawString(text, font, XBrushes.Black, new XRect((rect.X * _scale) + TopMX + 3, (rect.Y * _scale) + TopMY, rect.Width * _scale, (rect.Height * _scale)), stringFormat);
            }
        }

        /// <summary>
        /// Centred both ways inside a box shifted 3 units right, unlike DrawTextRect, which centres
        /// with no shift.
        /// </summary>
        protected void DrawTextRectCenter(string text, XFont font, XRect rect)
        {
            if (!string.IsNullOrEmpty(text))
            {
                XStringFormat stringFormat = new()
                {
                    LineAlignment = XLineAlignment.Center,
                    Alignment = XStringAlignment.Center
                };
                _xGraphics.DrawString(text, font, XBrushes.Black, new XRect((rect.X * _scale) + TopMX + 3, (rect.Y * _scale) + TopMY, rect.Width * _scale, (rect.Height * _scale)), stringFormat);
            }
        }

        /// <summary>
        /// XTextFormatter breaks the text into lines inside the scaled rectangle, using a default
        /// TextFormatAlignment.
        /// </summary>
        protected void DrawTextRectWrap(string text, XFont font, XRect rect, XBrush brush)
        {
            if (!string.IsNullOrEmpty(text))
            {
                XTextFormatter formatter = new(_xGraphics)
                {
                };
                formatter.DrawString(text, font, brush, new XRect((rect.X * _scale) + TopMX, (rect.Y * _scale) + TopMY, (rect.Width * _scale), (rect.Height * _scale)), new TextFormatAlignment());
            }
        }

        /// <summary>
        /// Centred both ways in the scaled rectangle with no shift, in black.
        /// </summary>
        protected void DrawTextRect(string text, XFont font, XRect rect)
        {
            if (!string.IsNullOrEmpty(text))
            {
                XStringFormat stringFormat = new()
                {
                    LineAlignment = XLineAlignment.Center,
                    Alignment = XStringAlignment.Center
                };
                _xGraphics.DrawString(text, font, XBrushes.Black, new XRect((rect.X * _scale) + TopMX, (rect.Y * _scale) + TopMY, rect.Width * _scale, (rect.Height * _scale)), stringFormat);
            }
        }

        /// <summary>
        /// Same as the black overload with the caller's brush.
        /// </summary>
        protected void DrawTextRect(string text, XFont font, XRect rect, XBrush brush)
        {
            if (!string.IsNullOrEmpty(text))
            {
                XStringFormat stringFormat = new()
                {
                    LineAlignment = XLineAlignment.Center,
                    Alignment = XStringAlignment.Center
                };
                _xGraphics.DrawString(text, font, brush, new XRect((rect.X * _scale) + TopMX, (rect.Y * _scale) + TopMY, rect.Width * _scale, (rect.Height * _scale)), stringFormat);
            }
        }

        /// <summary>
        /// The factory lambda hands XImage the caller's stream, so the caller keeps ownership and
        /// must leave it open until this returns; x and y arrive as ints, so fractional template
        /// positions are truncated before scaling.
        /// </summary>
        protected void DrawImage(MemoryStream imageStream, int x, int y, double width, double height)
        {
            _xGraphics.DrawImage(XImage.FromStream(() => imageStream), new XRect((x * _scale) + TopMX, (y * _scale) + TopMY, width * _scale, height * _scale));
        }

        /// <summary>
        /// Red text with a box 50% of the scaled page width, wider than DrawText's 20%.
        /// </summary>
        protected void DrawTextMessage(string text, XFont font, XPoint pnt)
        {
            if (!string.IsNullOrEmpty(text))
            {
                _xGraphics.DrawString(text, font, XBrushes.Red, new XRect((pnt.X * _scale) + TopMX, (pnt.Y * _scale) + TopMY, _pageWidth * 0.5 * _scale, 0), XStringFormats.TopLeft);
            }
        }

        /// <summary>
        /// Light gray fill with no outline.
        /// </summary>
        protected void DrawRectGray(XRect rect)
        {
            _xGraphics.DrawRectangle(XBrushes.LightGray, new XRect((rect.X * _scale) + TopMX, (rect.Y * _scale) + TopMY, rect.Width * _scale, rect.Height * _scale));
        }

        /// <summary>
        /// White fill with no outline.
        /// </summary>
        protected void DrawRectWhite(XRect rect)
        {
            _xGraphics.DrawRectangle(XBrushes.White, new XRect((rect.X * _scale) + TopMX, (rect.Y * _scale) + TopMY, rect.Width * _scale, rect.Height * _scale));
        }

        /// <summary>
        /// Only the point is scaled; nW is a width in page units, so text is centred over nW units
        /// starting at the scaled point, e.g. nW 20 centres it 10 units right of that point.
        /// </summary>
        protected void DrawTextCenter(string text, XFont font, XPoint pnt, int nW)
        {
            if (!string.IsNullOrEmpty(text))
            {
                _xGraphics.DrawString(text, font, XBrushes.Black, new XRect((pnt.X * _scale) + TopMX, (pnt.Y * _scale) + TopMY, nW, 0), XStringFormats.TopCenter);
            }
        }

        protected void DrawTextCenter(string text, XFont font, XPoint pnt, int nW, XBrush brush)
        {
            if (!string.IsNullOrEmpty(text))
            {
                _xGraphics.DrawString(text, font, brush, new XRect((pnt.X * _scale) + TopMX, (pnt.Y * _scale) + TopMY, nW, 0), XStringFormats.TopCenter);
            }
        }

        /// <summary>
        /// Top-aligned and horizontally centred; the box is pushed down 5 template units before
        /// scaling, i.e. 5 × scale on the page.
        /// </summary>
        protected void DrawTextRectTop(string text, XFont font, XRect rect, XBrush brush)
        {
            if (!string.IsNullOrEmpty(text))
            {
                XStringFormat stringFormat = new()
                {
                    LineAlignment = XLineAlignment.Near,
                    Alignment = XStringAlignment.Center
                };
                _xGraphics.DrawString(text, font, brush, new XRect((rect.X * _scale) + TopMX, ((rect.Y + 5) * _scale) + TopMY, (rect.Width * _scale), (rect.Height * _scale)), stringFormat);
            }
        }

        /// <summary>
        /// The logo is drawn at one eleventh of its pixel size, then scaled; here the margins are
        /// scaled too, so with scale 0.65 the x position is (40 + 40) × 0.65 = 52. Nothing is drawn
        /// when the resource is null.
        /// </summary>
        protected void DrawLogo()
        {
            byte[] logoBytes = Properties.Resources.JBLlogoPrint;
            XImage image = null;
            if (logoBytes is not null)
            {
                image = XImage.FromStream(() => new MemoryStream(logoBytes));
            }

            if (image is not null)
            {
                double width = (double)image.PixelWidth / 11;
                double height = (double)image.PixelHeight / 11;
                _xGraphics.DrawImage(image, (TopMX + 40) * _scale, (TopMY + 40) * _scale, width * _scale, height * _scale);
            }
        }

        /// <summary>
        /// The title image is drawn at one third of its pixel size, at a fixed scaled x of 180 and
        /// the same y as the logo.
        /// </summary>
        protected void DrawTitleAndSubTitle()
        {
            byte[] titleBytes = Properties.Resources.Title;
            XImage image = null;

            if (titleBytes is not null)
            {
                image = XImage.FromStream(() => new MemoryStream(titleBytes));
            }

            if (image is not null)
            {
                double width = (double)image.PixelWidth / 3;
                double height = (double)image.PixelHeight / 3;
                _xGraphics.DrawImage(image, 180 * _scale, (TopMY + 40) * _scale, width * _scale, height * _scale);
            }
        }

        /// <summary>
        /// Divides by the scale, the inverse of the drawing helpers, so the result is in template
        /// units and can be added to template coordinates; it always measures with font8B,
        /// whichever font the message is drawn in.
        /// </summary>
        protected double GetMessageWidth(string message)
        {
            return _xGraphics.MeasureString(message, font8B).Width / _scale;
        }

        protected void DrawFooter(XRect rectCopyright)
        {
            string leftFooter = PdfUtility.GetFooterLeft();
            if (!string.IsNullOrEmpty(leftFooter))
            {
                DrawTextRectLeft(leftFooter, font7, rectCopyright);
            }

            DrawTextRectRight(PdfUtility.GetCopyright(), font7, rectCopyright);
        }

        /// <summary>
        /// Keeps length − 3 characters and appends "...", so the result is exactly length
        /// characters: length 10 turns "abcdefghijklmn" into "abcdefg...". length must be at least
        /// 3, or Substring throws ArgumentOutOfRangeException, and str must not be null.
        /// </summary>
        protected string TrimStringLength(string str, int length)
        {
            if (str.Length <= length)
            {
                return str;
            }
            else
            {
                return str.Substring(0, length - 3) + "...";
            }
        }

        /// <summary>
        /// Draws the whole page and reports success or the caught failure through PdfStatus.
        /// </summary>
        public abstract PdfStatus Generate();
    }
}
