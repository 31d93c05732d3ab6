using System;
using System.Threading;
using AcRenameBlockBySELVETIX.Lizenz;
using AcRenameBlockBySELVETIX.Properties;
using AcRenameBlockBySELVETIX.ToolMain;
using Autodesk.AutoCAD.AcInfoCenterConn;
using Autodesk.Internal.InfoCenter;

namespace AcRenameBlockBySELVETIX.RenlaDexServiceClient
{
    /// <summary>
    /// Asks the licence service in the background whether this machine may run the tool, then opens
    /// the menu handlers' gate and shows the outcome as an InfoCenter balloon. A service that cannot
    /// be reached counts as not licensed.
    /// </summary>
    public class LicenseWorker
    {
        private readonly InfoCenterManager _InfoCenter;

        public LicenseWorker(InfoCenterManager _InfoCenterManager)
        {
            _InfoCenter = _InfoCenterManager;
        }

        public void Show()
        {
            new Thread(Check) { IsBackground = true }.Start();
        }

        private void Check()
        {
            bool _Licensed;
            try
            {
                _Licensed = License.Call(s => s.isExecutable(License.MachineId, mInitialize._ToolName, Environment.UserDomainName, Environment.OSVersion.VersionString, Settings.Default.LicenseKey));
            }
            catch (Exception)
            {
                _Licensed = false;
            }
            mInitialize._IsLizensiert = _Licensed;
            mInitialize._LizenzInProgress = false;
            _InfoCenter.PaletteManager.ShowBalloon(new ResultItem { Category = mInitialize._ToolName, Title = _Licensed ? CommonRes.Licensed : CommonRes.NotLicensed });
        }
    }
}
