/*
 * Passes a fixed set of UI jobs to one thread through a WinForms synchronization context.
 * CreateWindow builds the single shared instance, and the posts go to the thread that called it.
 * Any thread then calls PostUserMessage on Instance, and the message comes back as OnUserMessage
 * on that thread, which starts icon painting or the startup work pane. DestroyWindow clears the
 * shared instance, so Instance is null again until the next CreateWindow.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using daldaTia.Utilities;

namespace teldeRa
{
    /// <summary>
    /// Runs work on the Outlook UI thread for background threads. CreateWindow must be called on
    /// the UI thread; PostUserMessage can be called from any thread and returns without waiting.
    /// </summary>
    public class NotifyWindow
    {
        public enum UserMessages
        {
            DoUpdateIcons,
            DoUpdateIcon,
            ShowWorkPaneOnStartup
        }

        private static NotifyWindow s_instance;

        private readonly SynchronizationContext m_uiContext;

        private NotifyWindow(SynchronizationContext uiContext)
        {
            m_uiContext = uiContext;
        }

        /// <summary>
        /// Null before the first CreateWindow and after DestroyWindow, so callers must check it
        /// before posting.
        /// </summary>
        public static NotifyWindow Instance
        {
            get { return s_instance; }
        }

        public static void CreateWindow()
        {
            // A second call keeps the first instance and its context, even when made from another
            // thread.
            if (s_instance != null)
                return;
            // Reuses the thread's existing WinForms context; when there is none, a new one is made
            // for the calling thread.
            SynchronizationContext context = SynchronizationContext.Current as WindowsFormsSynchronizationContext;
            if (context == null)
            {
                context = new WindowsFormsSynchronizationContext();
            }
            s_instance = new NotifyWindow(context);
        }

        public static void DestroyWindow()
        {
            // Only the static reference is dropped; an instance a caller still holds can still
            // post.
            s_instance = null;
        }

        public void PostUserMessage(UserMessages msg)
        {
            // The message travels as the post's state object and is cast back when the callback
            // runs.
            m_uiContext.Post(state => OnUserMessage((UserMessages)state), msg);
        }

        private void OnUserMessage(UserMessages msg)
        {
            // The handler runs from the UI thread's message loop, so a failure is logged with the
            // message name instead of being thrown there.
            try
            {
                switch (msg)
                {
                    case UserMessages.DoUpdateIcons:
                        OutlookTreePaint.UpdateIcons();
                        break;
                    case UserMessages.DoUpdateIcon:
                        OutlookTreePaint.ProcessPaintQueue();
                        break;
                    case UserMessages.ShowWorkPaneOnStartup:
                        ExplorerWrapper.ShowWorkPaneOnStartup();
                        break;
                }
            }
            catch (Exception ex)
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(ExceptionType.Exception, ex, "NotifyWindow.OnUserMessage " + msg.ToString());
            }
        }
    }
}
