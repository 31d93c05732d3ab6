using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Microsoft.Win32;

namespace AcRenameBlockBySELVETIX.ToolMain
{
    /// <summary>
    /// AutoCAD's demand-loading entries, with which AutoCAD loads the plug-in by itself.
    /// </summary>
    internal static class RegistryUpdate
    {
        /// <summary>
        /// Writes Applications\_Name under the product's key in HKEY_CURRENT_USER: DESCRIPTION, LOADER
        /// (the DLL), LOADCTRLS (when to load it, 2 = on start-up), MANAGED, and the subkeys Commands
        /// (global name = local name) and Groups.
        /// </summary>
        internal static void CreateDemandLoadingEntries(string _Name, string _DllPath, List<string> _CommandsGlobal, List<string> _CommandsLocal, List<string> _CommandGroups, int _LoadCtrls, bool _Managed)
        {
            string _Key = HostApplicationServices.Current.UserRegistryProductRootKey + @"\Applications\" + _Name;
            using (RegistryKey _Application = Registry.CurrentUser.CreateSubKey(_Key))
            {
                _Application.SetValue("DESCRIPTION", _Name);
                _Application.SetValue("LOADER", _DllPath);
                _Application.SetValue("LOADCTRLS", _LoadCtrls, RegistryValueKind.DWord);
                _Application.SetValue("MANAGED", _Managed ? 1 : 0, RegistryValueKind.DWord);
                using (RegistryKey _Commands = _Application.CreateSubKey("Commands"))
                {
                    for (int i = 0; i < _CommandsGlobal.Count; i++)
                    {
                        _Commands.SetValue(_CommandsGlobal[i], _CommandsLocal[i]);
                    }
                }
                using (RegistryKey _Groups = _Application.CreateSubKey("Groups"))
                {
                    foreach (string _Group in _CommandGroups)
                    {
                        _Groups.SetValue(_Group, _Group);
                    }
                }
            }
        }
    }
}
