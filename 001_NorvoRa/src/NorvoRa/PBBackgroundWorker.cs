using System.ComponentModel;

namespace NorvoRa
{
   public class PBBackgroundWorker
    {
       private BackgroundWorker backgroundWorker = null;
       public bool IS_RUNNING { get { return backgroundWorker.IsBusy; } }
       public PBBackgroundWorker()
       {
           backgroundWorker = new BackgroundWorker();
           backgroundWorker.WorkerReportsProgress = true;
       }

       /// <summary>
       /// Each call adds one more DoWork handler to the same worker, so later runs also invoke the
       /// earlier functions; RunWorkerAsync throws InvalidOperationException while IS_RUNNING is
       /// true.
       /// </summary>
       public void startProcess(WorkerFunction function)
       {
           backgroundWorker.DoWork += (a, d) => function();
           backgroundWorker.RunWorkerAsync();
       }

       /// <summary>
       /// Progress callbacks receive no percentage; reporting is enabled in the constructor.
       /// </summary>
       public void progressAboutProcess(WorkerProgressFunction function)
       {
           backgroundWorker.ProgressChanged += (a, d) => function();
       }

       public void completeProcess(WorkerCompleteFunction function)
       {
           backgroundWorker.RunWorkerCompleted += (a, d) => function();
       }
       public delegate void WorkerFunction();
       public delegate void WorkerProgressFunction();
       public delegate void WorkerCompleteFunction();
    }
}
