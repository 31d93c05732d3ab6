/*
 * Sets the culture of both resource classes from AutoCAD's product language, so the messages of
 * both resource sets switch together: German when the product LCID's culture name starts with
 * "DE", US English otherwise.
 */
using System;
using System.Globalization;
using Autodesk.AutoCAD.Runtime.SystemObjects;

namespace AcRenameBlockBySELVETIX.ToolMain
{
    internal class LanguageHandling
    {
        internal static void SetCurrentLanguageRessources()
        {
            int _lcid = DynamicLinker.ProductLcid;
            CultureInfo _DynamicCulture = new CultureInfo(_lcid);

            // Any German variant, such as de-AT or de-CH, maps to de-DE; every other language
            // falls back to en-US.
            if (_DynamicCulture.Name.ToUpper().StartsWith("DE"))
            {
                AcRenameBlockBySELVETIX.Resources.Res.Culture = System.Globalization.CultureInfo.CreateSpecificCulture("de-DE");
                AcRenameBlockBySELVETIX.Lizenz.CommonRes.Culture = System.Globalization.CultureInfo.CreateSpecificCulture("de-DE");
            }
            else
            {
                AcRenameBlockBySELVETIX.Resources.Res.Culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                AcRenameBlockBySELVETIX.Lizenz.CommonRes.Culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            }
        }
    }
}
