/*
 * Supplies embedded regular and bold font bytes for one font family to PdfSharpCore and sends
 * every other family to the platform resolver. Apply installs a single shared instance as the
 * global resolver; ResolveTypeface turns a family name into a face key, and the library passes
 * that key to GetFont to fetch the bytes.
 */
using PdfSharpCore.Fonts;

namespace PredictionPDFExport
{
    class PredictionCustomFontResolver: IFontResolver
    {
        internal static PredictionCustomFontResolver OurGlobalFontResolver = null;
        public string DefaultFontName => "TitilliumWeb";

        /// <summary>
        /// Unknown face keys return null; only the two keys produced by ResolveTypeface have bytes.
        /// </summary>
        public byte[]? GetFont(string faceName)
        {
            switch (faceName)
            {
                case "TitilliumWeb#":
                    return FontHelper.TitilliumWeb;
                case "TitilliumWeb#b":
                    return FontHelper.TitilliumWebBold;
                default:
                    return null;
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            // Lowercasing and trimming trailing '#' make the match case-insensitive, so
            // "TitilliumWeb" and "titilliumweb#" both match; italic requests get the upright
            // faces.
            string nameNoHash = familyName.ToLower().TrimEnd('#');

            // If the requested font is TitilliumWeb, bypass the platform font lookup and use our embedded font bytes
            if (nameNoHash == "titilliumweb")
            {
                if (isBold)
                    return new FontResolverInfo("TitilliumWeb#b");
                return new FontResolverInfo("TitilliumWeb#");
            }

            return PlatformFontResolver.ResolveTypeface(familyName, isBold, isItalic);
        }

        internal static void Apply()
        {
            // Reinstalls the shared instance if the global resolver has been cleared; otherwise a
            // repeat call changes nothing.
            if (OurGlobalFontResolver is null || PdfSharpCore.Fonts.GlobalFontSettings.FontResolver is null)
            {
                OurGlobalFontResolver ??= new PredictionCustomFontResolver();
                PdfSharpCore.Fonts.GlobalFontSettings.FontResolver = OurGlobalFontResolver;
            }
        }
    }

    public static class FontHelper
    {
        public static byte[] TitilliumWeb => Properties.Resources.TitilliumWeb_Regular;
        public static byte[] TitilliumWebBold => Properties.Resources.TitilliumWeb_Bold;
    }
}
