using System;
using System.ServiceModel;
using AcRenameBlockBySELVETIX.CyveLio;
using AcRenameBlockBySELVETIX.Lizenz;
using AcRenameBlockBySELVETIX.Properties;

namespace AcRenameBlockBySELVETIX.RenlaDexServiceClient
{
    /// <summary>
    /// The licence service, reached over WCF at the address in the settings.
    /// </summary>
    public static class License
    {
        internal static string MachineId
        {
            get { return Environment.MachineName; }
        }

        internal static T Call<T>(Func<ICyveLio, T> _Operation)
        {
            ChannelFactory<ICyveLio> _Factory = new ChannelFactory<ICyveLio>(new BasicHttpBinding(), Settings.Default.LicenseServiceAddress);
            try
            {
                return _Operation(_Factory.CreateChannel());
            }
            finally
            {
                _Factory.Abort();
            }
        }

        public static void showLicenseError(string _ToolName)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(_ToolName + "\n" + CommonRes.LicenseError);
        }

        /// <summary>
        /// Gives the licence seat back. A service that cannot be reached does not stop the unloading.
        /// </summary>
        public static void terminateLicenseUsage(int _ToolId, string _ToolName, string _AcadVersion)
        {
            try
            {
                Call(s => { s.killLicenseUsage(_ToolId.ToString(), _ToolName, _AcadVersion, MachineId, Settings.Default.LicenseKey); return true; });
            }
            catch (Exception)
            {
            }
        }
    }
}
