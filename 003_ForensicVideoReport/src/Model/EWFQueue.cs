using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace Forensic_Video_Report.Model
{
    public class EWFQueue
    {

               #region Private Variables

        private static readonly object queuelocker = new object();
        private static readonly object TVSlocker = new object();

        private Dispatcher _dispatcher;
        private bool _QueueStop;
        private int _MaxSegmentation = 1; //Default to single thread
        private int _MaxReport = 1; //Default to single thread
        private int _MaxHash = 1; //Default to single thread

        private List<WorkItem> SegementationQueue = new List<WorkItem>();
        private List<WorkItem> ContentSegementationQueue = new List<WorkItem>();
        private List<WorkItem> ReportQueue = new List<WorkItem>();
        private List<WorkItem> HashQueue = new List<WorkItem>();

        private List<Thread> RunningSegementationThread = new List<Thread>();
        private List<Thread> RunningReportThread = new List<Thread>();
        private List<Thread> RunningContentSegementationThread = new List<Thread>();
        private List<Thread> RunningHashThread = new List<Thread>();

        #endregion


        #region Constructors

        /// <summary>
        /// This constructor stores no dispatcher and starts no loop. AddElement and RemoveElement
        /// then throw inside their try blocks and return false.
        /// </summary>
        public EWFQueue()
        { }

        /// <summary>
        /// Must be called on the thread that owns the UI dispatcher. Every queue and running-list
        /// change is marshalled to that dispatcher.
        /// </summary>
        public EWFQueue(int MaxSegmentation, int MaxReport)
        {
            //Store the current UI thread Dispatcher
            _dispatcher = Dispatcher.CurrentDispatcher;
            _MaxSegmentation = MaxSegmentation;
            _MaxReport = MaxReport;
            // The hash limit follows the segmentation limit. There is no separate setting for it.
            _MaxHash = MaxSegmentation;

            //Start a new thread as the QueueThread
            Thread MainQueue = new Thread(DeQueueingLoop);
            MainQueue.IsBackground = true;
            MainQueue.Name = "DeQueueingLoop";
            MainQueue.Start();
        }


        #endregion


        #region Public Methods
        /// <summary>
        /// Matching is on the exact runtime type, so subclasses of ThreadWorkItemReport or
        /// CSWorkItem go to the segmentation queue. Nothing here ever adds to the hash queue.
        /// </summary>
        public bool AddElement(WorkItem Element)
        {
            try
            {
                // Invoke is synchronous, so the caller blocks until the dispatcher runs this at
                // Background priority. Calling it from a thread that waits on the UI thread can
                // therefore stall.
                _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                      {
                          lock (queuelocker)
                          {
                              if (Element.GetType() == typeof(ThreadWorkItemReport))
                              { ReportQueue.Add(Element); }
                              else if (Element.GetType() == typeof(CSWorkItem))
                              { ContentSegementationQueue.Add(Element); }
                              else
                              { SegementationQueue.Add(Element); }
                          }
                      }));
                return true;
            }
            catch
            {
                // Any failure returns false, including a null element or a dispatcher that has
                // shut down.
                return false;
            }
        }


        /// <summary>
        /// Removes every waiting item with this ID from the segmentation, content segmentation and
        /// report queues. Then it stops a running thread whose name equals the ID. With duplicate
        /// IDs, each check handles only the first match.
        /// </summary>
        public bool RemoveElement(int ElementID)
        {
            try
            {
                _dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate()
                {
                    lock (queuelocker)
                    {
                        //Remove from the Segmentation queue if it exists
                        if (SegementationQueue.FirstOrDefault(X => X.ID == ElementID) != null)
                        {
                            SegementationQueue.Remove(SegementationQueue.FirstOrDefault(X => X.ID == ElementID));
                        }

                        //Remove from the ContentSegmentation queue if it exists
                        if (ContentSegementationQueue.FirstOrDefault(X => X.ID == ElementID) != null)
                        {
                            ContentSegementationQueue.Remove(ContentSegementationQueue.FirstOrDefault(X => X.ID == ElementID));
                        }

                        //Remove from the Report queue if it exists
                        if (ReportQueue.FirstOrDefault(X => X.ID == ElementID) != null)
                        {
                            ReportQueue.Remove(ReportQueue.FirstOrDefault(X => X.ID == ElementID));
                        }

                        //Abort and Remove from thread the Segmenting Thread, if it is running.
                        if (RunningSegementationThread.FirstOrDefault(X => X.Name == ElementID.ToString()) != null)
                        {
                            // Aborting raises ThreadAbortException in the worker, so its
                            // FinishExecution event and its own removal from the running list
                            // never run. The entry is removed here instead, which frees the slot.
                            RunningSegementationThread.FirstOrDefault(X => X.Name == ElementID.ToString()).Abort();
                            RunningSegementationThread.Remove(RunningSegementationThread.FirstOrDefault(X => X.Name == ElementID.ToString()));
                        }

                        //Abort and Remove the Report Thread, if it is running.
                        if (RunningReportThread.FirstOrDefault(X => X.Name == ElementID.ToString()) != null)
                        {
                            RunningReportThread.FirstOrDefault(X => X.Name == ElementID.ToString()).Abort();
                            RunningReportThread.Remove(RunningReportThread.FirstOrDefault(X => X.Name == ElementID.ToString()));
                        }
                    }
                }));
                return true;
            }
            catch
            {
                // Returns true even when no item or thread matched the ID.
                return false;
            }
        }
        #endregion


        #region Properties

        public bool QueueStop
        {
            set { _QueueStop = value; }
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// De-queuing Loop is the main de-queuing loop for the entire thread queue.  
        /// This method is running in a background thread and checks the queues for new items.
        /// </summary>
        private void DeQueueingLoop()
        {
            while (true)
            {
                // Setting QueueStop only ends this loop at its next pass. Threads already running
                // carry on, and waiting items stay queued without starting.
                if (_QueueStop)
                { return; }

                // At most one item of each kind starts per pass. Example: with 3 segmentation
                // items waiting and a limit of 3, all three are running after about 3 passes, or
                // roughly 600 ms.
                _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
               {
                   //Process the Main Segmentation Queue
                   if (SegementationQueue.Count > 0 && RunningSegementationThread.Count < _MaxSegmentation)
                   {
                       lock (queuelocker)
                       {
                           WorkItem Element = SegementationQueue[0];
                           Thread SegTask = new Thread(() => SegmentationQueueThread(Element));
                           SegTask.IsBackground = true;
                           // The thread name is the item ID. RemoveElement and the worker's own
                           // cleanup find the running thread by that name.
                           SegTask.Name = Element.ID.ToString();
                           // The thread is counted as running before it starts, so the worker's
                           // removal on completion always finds an entry.
                           RunningSegementationThread.Add(SegTask);
                           SegTask.Start();
                           // The item leaves the waiting queue only after its thread has started.
                           // Both steps happen under the same lock, so RemoveElement sees the item
                           // in exactly one list.
                           SegementationQueue.RemoveAt(0);
                       }
                   }

                   //Process the Content Segmentation Queue (1 max thread)
                   if (ContentSegementationQueue.Count > 0 && RunningContentSegementationThread.Count < 1)
                   {
                       lock (queuelocker)
                       {
                           WorkItem Element = ContentSegementationQueue[0];
                           Thread ContSegTask = new Thread(() => ContentSegmentationQueueThread(Element));
                           ContSegTask.IsBackground = true;
                           ContSegTask.Name = Element.ID.ToString();
                           RunningContentSegementationThread.Add(ContSegTask);
                           ContSegTask.Start();
                           ContentSegementationQueue.RemoveAt(0);
                       }
                   }

                   //Process the Report Queue
                   if (ReportQueue.Count > 0 && RunningReportThread.Count < _MaxReport)
                   {
                       lock (queuelocker)
                       {
                           WorkItem Element = ReportQueue[0];
                           Thread ReportTask = new Thread(() => ReportQueueThread(Element));
                           ReportTask.IsBackground = true;
                           ReportTask.Name = Element.ID.ToString();
                           RunningReportThread.Add(ReportTask);
                           ReportTask.Start();
                           ReportQueue.RemoveAt(0);
                       }
                   }

                   //Process the Hash Queue
                   if (HashQueue.Count > 0 && RunningHashThread.Count < _MaxHash)
                   {
                       lock (queuelocker)
                       {
                           WorkItem Element = HashQueue[0];
                           Thread HashTask = new Thread(() => HashQueueThread(Element));
                           HashTask.IsBackground = true;
                           HashTask.Name = Element.ID.ToString();
                           RunningHashThread.Add(HashTask);
                           HashTask.Start();
                           HashQueue.RemoveAt(0);
                       }
                   }
               }));

                // This sets the polling interval. A newly added item waits up to about 200 ms plus
                // dispatcher delay before it starts.
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Fires the appropriate events for the beginning, execution, and completion of a queue item.
        /// Once the Item is complete it releases the thread for another item to process.  
        /// This method is executed in a background thread (not the UI thread)
        /// </summary>
        /// <param name="Element"></param>
        private void SegmentationQueueThread(WorkItem Element)
        {
            //Fire the "BeginExecution" event
            if (Element.BeginExecution != null)
            { Element.BeginExecution(Element, new EventArgs()); }

            //Fire the Element Execute()
            Element.Perform();

            //Fire the "FinishExecution" event
            if (Element.FinishExecution != null)
            { Element.FinishExecution(Element, new EventArgs()); }

            //Remove the Queue item from the running thread list as the task is complete.
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate()
            {
                lock (queuelocker)
                {
                    // Matches by thread name, so if two running items share an ID, the first entry
                    // is removed, which may not be this thread.
                    RunningSegementationThread.Remove(RunningSegementationThread.FirstOrDefault(X => X.Name == Element.ID.ToString()));
                }
            }));
            return;
        }


        /// <summary>
        /// Fires the appropriate events for the beginning, execution, and completion of a queue item.
        /// Once the Item is complete it releases the thread for another item to process.  
        /// This method is executed in a background thread (not the UI thread)
        /// </summary>
        /// <param name="Element"></param>
        private void ContentSegmentationQueueThread(WorkItem Element)
        {
            //Fire the "BeginExecution" event
            if (Element.BeginExecution != null)
            { Element.BeginExecution(Element, new EventArgs()); }

            //Fire the Element Execute()
            Element.Perform();

            //Fire the "FinishExecution" event
            if (Element.FinishExecution != null)
            { Element.FinishExecution(Element, new EventArgs()); }

            //Remove the Queue item from the running thread list as the task is complete.
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate()
            {
                lock (queuelocker)
                {
                    // Frees the single content segmentation slot, so the next waiting item can
                    // start on a later pass.
                    RunningContentSegementationThread.Remove(RunningContentSegementationThread.FirstOrDefault(X => X.Name == Element.ID.ToString()));
                }
            }));
            return;
        }

        private void ReportQueueThread(WorkItem Element)
        {
            //Fire the "BeginExecution" event
            if (Element.BeginExecution != null)
            { Element.BeginExecution(Element, new EventArgs()); }

            //Fire the Element Execute()
            Element.Perform();

            //Fire the "FinishExecution" event
            if (Element.FinishExecution != null)
            { Element.FinishExecution(Element, new EventArgs()); }

            //Remove the Queue item from the running thread list as the task is complete.
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate()
            {
                lock (queuelocker)
                {
                    // Finding by name returns null if RemoveElement already dropped this entry.
                    // Removing null from the list then changes nothing.
                    RunningReportThread.Remove(RunningReportThread.FirstOrDefault(X => X.Name == Element.ID.ToString()));
                }
            }));
            return;
        }

        private void HashQueueThread(WorkItem Element)
        {
            //Fire the "BeginExecution" event
            if (Element.BeginExecution != null)
            { Element.BeginExecution(Element, new EventArgs()); }

            //Fire the Element Execute()
            Element.Perform();

            //Fire the "FinishExecution" event
            if (Element.FinishExecution != null)
            { Element.FinishExecution(Element, new EventArgs()); }

            //Remove the Queue item from the running thread list as the task is complete.
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate()
            {
                lock (queuelocker)
                {
                    // Hash threads can only be removed here, because RemoveElement never touches
                    // the hash lists.
                    RunningHashThread.Remove(RunningHashThread.FirstOrDefault(X => X.Name == Element.ID.ToString()));
                }
            }));
            return;
        }

        #endregion
    }
}
