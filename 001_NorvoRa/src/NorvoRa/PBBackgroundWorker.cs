using System.ComponentModel;

namespace NorvoRa
{
   public class PBBackgroundWorker
    {
       private BackgroundWorker backgroundWorker = null;
       private DoWorkEventHandler doWork = null;
       public bool IS_RUNNING { get { return backgroundWorker.IsBusy; } }
       public PBBackgroundWorker()
       {
           backgroundWorker = new BackgroundWorker();
           backgroundWorker.WorkerReportsProgress = true;
       }

       /// <summary>
       /// Each call replaces the previous call's DoWork handler, so a run invokes only the function
       /// given for it; RunWorkerAsync throws InvalidOperationException while IS_RUNNING is true.
       /// </summary>
       public void startProcess(WorkerFunction function)
       {
           backgroundWorker.DoWork -= doWork;
           doWork = (a, d) => function();
           backgroundWorker.DoWork += doWork;
           backgroundWorker.RunWorkerAsync();
       }

       /// <summary>
       /// Progress callbacks receive no percentage; reporting is enabled in the constructor.
       /// </summary>
       public void progressAboutProcess(WorkerProgressFunction function)
       {
           backgroundWorker.ProgressChanged += (a, d) => function();
       }

       /// <summary>
       /// The function receives the exception that the run's function threw, or null when it
       /// succeeded.
       /// </summary>
       public void completeProcess(WorkerCompleteFunction function)
       {
           backgroundWorker.RunWorkerCompleted += (a, d) => function(d.Error);
       }
       public delegate void WorkerFunction();
       public delegate void WorkerProgressFunction();
       public delegate void WorkerCompleteFunction(System.Exception error);
    }
}
