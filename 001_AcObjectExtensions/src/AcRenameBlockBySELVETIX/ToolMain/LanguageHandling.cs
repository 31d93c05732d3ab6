/*
 * Chooses the culture for the tool's resource strings from the language AutoCAD itself runs in.
 * German is used when the product locale name begins with DE, and US English in every other case.
 * Both resource classes get the same culture.
 */
using System;
using System.Globalization;

namespace AcRenameBlockBySELVETIX.ToolMain
{
    class LanguageHandling
    {
         internal static void SetCurrentLanguageRessources()
        {
            // The culture is built from AutoCAD's product locale id, not from the Windows user
            // settings.
            CultureInfo _AppLCID = new CultureInfo(Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.ProductLcid);

            //Resources
            if (_AppLCID.Name.ToUpper().StartsWith("DE"))
            {
                Resources.Res.Culture = CultureInfo.CreateSpecificCulture("de-DE");
                Lizenz.CommonRes.Culture = CultureInfo.CreateSpecificCulture("de-DE");
            }
            else  //Default
            {
                Resources.Res.Culture = CultureInfo.CreateSpecificCulture("en-US");
                Lizenz.CommonRes.Culture = CultureInfo.CreateSpecificCulture("en-US");
            }// if
        }// SetCurrentLanguageRessources

        public LanguageHandling() { }
    }
}
