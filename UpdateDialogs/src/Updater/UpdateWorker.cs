using System.ComponentModel;
using Updater.Model;

namespace Updater
{
    /// <summary>
    /// Runs the controller's WorkerTasks in the background against the model. A run without a task does
    /// nothing and leaves Result null; otherwise Result is the DoWorkEventArgs, from whose Argument
    /// the completed handler takes the task back.
    /// </summary>
    public class UpdateWorker : BackgroundWorker
    {
        public UpdateWorker()
        {
            WorkerSupportsCancellation = true;
        }

        public UpdaterModel Model { get; set; }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            var task = e.Argument as WorkerTask;
            if (task == null)
            {
                return;
            }

            task.Run(this);
            e.Cancel = CancellationPending;
            e.Result = e;
        }
    }
}
