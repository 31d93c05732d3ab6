using System;
using System.Threading;
using System.Windows.Forms;
using AcObjectExtensions.StatusDialog;

namespace StatusWindowExample
{
    /// <summary>
    /// Shows the progress window over a run of three steps: one with a sub-progress, one that ends
    /// with an error, and one that ends well. Close the window when it is finished.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            StatusWindow _Status = new StatusWindow("Example", "Three steps", "Step");
            _Status.Show();
            _Status.AddItem("Read the drawing");
            _Status.AddItem("Rename the blocks", 5);
            _Status.AddItem("Write the drawing");
            _Status.InitProgress(5);
            for (int i = 0; i < 5; i++)
            {
                Thread.Sleep(200);
                _Status.PerformProgressStep();
            }
            _Status.CloseProgress();
            _Status.PerformStep();
            _Status.PerformStep(true);
            _Status.PerformStep();
            _Status.Finish();
            Application.Run(_Status);
        }
    }
}
