/*
 * Cancels open message boxes when another process signals a named system event. The first
 * registration calls Init, which opens or creates two named auto-reset events, hooks application
 * Exit and starts a background task. That task waits on both events in 500 ms slices. A lock
 * signal is marshalled to the UI dispatcher as Hidden, and m_LockAction then closes every
 * registered IAutoClose box with Cancel; an unlock signal produces Visible, which changes nothing.
 * s_ActiveMessageBoxes is shared between the monitor task and the dispatcher callbacks;
 * RegisterMessageBoxToDisplay adds entries, and Unloaded removes them.
 */
namespace Xceed.Wpf.Toolkit
{
  using System;
  using System.Collections.Generic;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Threading;
  using Xceed.Wpf.Toolkit.Primitives;

  public static class MessageBoxInactivityNotificationData
  {
    /// <summary>
    /// Names of system-wide named events; any process that opens the same name shares the same
    /// event object.
    /// </summary>
    public const string NotifySystemLock = "BRNotifySystemLock";
    public const string NotifySystemUnlock = "BRNotifySystemUnlock";
    private static EventWaitHandle s_NotifySystemLockEventWaitHandle = null;
    private static EventWaitHandle s_NotifySystemUnlockEventWaitHandle = null;

    /// <summary>
    /// The monitor task reads its Count, and the lock action iterates over it.
    /// </summary>
    private static List<WindowControl> s_ActiveMessageBoxes = new List<WindowControl>();

    private static Task s_CheckForSystemLockAndUnlockTask = null;
    private static CancellationTokenSource s_CancelCheckForSystemLockAndUnlockTask = null;
    /// <summary>
    /// Set after Init returns even when Init caught an exception, so initialization is attempted
    /// only once.
    /// </summary>
    private static bool s_bInit = false;

    private static void Init()
    {
      try
      {
        EventWaitHandle l_NotifySystemLockEventWaitHandle = null;
        // Opening first lets this process join an event another process already created; otherwise
        // a new non-signalled one is made.
        if (!EventWaitHandle.TryOpenExisting(NotifySystemLock, out l_NotifySystemLockEventWaitHandle))
        {
          // AutoReset means one Set releases a single wait and then resets, so each signal is
          // consumed by one WaitAny.
          l_NotifySystemLockEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, NotifySystemLock);
        }
        s_NotifySystemLockEventWaitHandle = l_NotifySystemLockEventWaitHandle;

        EventWaitHandle l_NotifySystemUnlockEventWaitHandle = null;
        if (!EventWaitHandle.TryOpenExisting(NotifySystemUnlock, out l_NotifySystemUnlockEventWaitHandle))
        {
          l_NotifySystemUnlockEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, NotifySystemUnlock);
        }
        s_NotifySystemUnlockEventWaitHandle = l_NotifySystemUnlockEventWaitHandle;

        // Needs a running WPF Application; without one the exception is caught and logged, and the
        // monitor task is never started.
        Application.Current.Exit += AppExit;

        s_CancelCheckForSystemLockAndUnlockTask = new System.Threading.CancellationTokenSource();
        // The task is created cold and started explicitly; the loop itself polls the token to
        // stop.
        s_CheckForSystemLockAndUnlockTask = new Task(MonitorSystemLockAndUnlock, s_CancelCheckForSystemLockAndUnlockTask.Token);
        s_CheckForSystemLockAndUnlockTask.Start();

        Trace("MessageBoxInactivityNotificationData.Init OK");
      }
      catch (Exception ex)
      {
        Trace("MessageBoxInactivityNotificationData.Init exception:" + ex.Message);
      }
    }

    private static Action<Visibility> m_LockAction = (v) =>
    {
      try
      {
        foreach (WindowControl win in s_ActiveMessageBoxes)
        {
          // Only boxes that implement IAutoClose are affected; others stay open.
          IAutoClose l_iClose = win as IAutoClose;
          if (l_iClose != null)
          {
            // Visible, sent for unlock, passes through here without any effect.
            if (v == Visibility.Hidden)
            {
              l_iClose.SetMessageBoxResultAndClose(MessageBoxResult.Cancel);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Trace("LockAction exception:" + ex.Message);
      }
    };

    private static void MonitorSystemLockAndUnlock()
    {
      try
      {
        Trace("MessageBoxInactivityNotificationData.MonitorSystemLockAndUnlock Started");

        // The order fixes WaitAny's return index: 0 means the lock event and 1 means the unlock
        // event.
        WaitHandle[] l_EventWaitHandles = new WaitHandle[]
        {
          s_NotifySystemLockEventWaitHandle,
          s_NotifySystemUnlockEventWaitHandle,
        };

        // Cancellation is noticed within about 500 ms, the wait timeout.
        while (!s_CancelCheckForSystemLockAndUnlockTask.Token.IsCancellationRequested)
        {
          // get any events in the queue. If none, the wait timeout after some ms.
          int l_iWaitState = WaitHandle.WaitAny(l_EventWaitHandles, 500);

          // no message boxes to manage, keep waiting
          if (s_ActiveMessageBoxes.Count <= 0)
            continue;

          // A signal that arrives while no boxes are registered is consumed by WaitAny and then
          // dropped by the continue above.
          if (l_iWaitState != WaitHandle.WaitTimeout)
          {
            if (s_CancelCheckForSystemLockAndUnlockTask.Token.IsCancellationRequested)
              break;

            // Collapsed acts as the "no action" value; any index other than 0 or 1 leaves it
            // unchanged.
            Visibility viz = Visibility.Collapsed;

            if (l_iWaitState == 0) // 0 see NotifySystemLock above
            {
              // notify the world of the lock event.
              Trace("System Lock Detected");
              viz = Visibility.Hidden;
            }
            else if (l_iWaitState == 1) // 1 see NotifySystemUnlock above
            {
              // notify the world of the unlock event.
              Trace("System Lock Detected");
              viz = Visibility.Visible;
            }

            if (viz != Visibility.Collapsed)
            {
              // Dispatched to the UI thread because the windows must be touched there; BeginInvoke
              // does not wait, and viz is a fresh variable each iteration, so each callback keeps
              // its own value.
              Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                  {
                    m_LockAction(viz);
                  }),
                DispatcherPriority.Normal);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Trace("MonitorSystemLockAndUnlock Exception:" + ex.Message);
      }
      finally
      {
        Trace("MonitorSystemLockAndUnlock Exit");
      }
    }


    private static void AppExit(Object sender, ExitEventArgs e)
    {
      try
      {
        if ((s_CheckForSystemLockAndUnlockTask != null) && (s_CancelCheckForSystemLockAndUnlockTask != null))
        {
          // The continuation returns immediately, so the actual stop comes from the Cancel call
          // below.
          s_CheckForSystemLockAndUnlockTask.GetAwaiter().OnCompleted(() =>
          {
            return;
          }
         );
        }
        // The loop exits on its next token check, at most one wait timeout later.
        s_CancelCheckForSystemLockAndUnlockTask.Cancel();
      }
      catch(Exception ex)
      {
        Trace("AppExit exception:" + ex.Message);
      }
    }

    /// <summary>
    /// Only the first call pays for Init.
    /// </summary>
    internal static void RegisterMessageBoxToDisplay(WindowControl wc)
    {
      // init lazily, only when this specialty message box to to be used.
      if (!s_bInit)
      {
        Init();
        s_bInit = true;
      }

      s_ActiveMessageBoxes.Add(wc);
      // Removal on Unloaded keeps closed boxes out of later lock handling.
      wc.Unloaded += new RoutedEventHandler((s, e) =>
        {
          WindowControl l_WindowControl = s as WindowControl;
          if ((s_ActiveMessageBoxes.Count > 0)
            && s_ActiveMessageBoxes.Contains(l_WindowControl))
          {
            s_ActiveMessageBoxes.Remove(l_WindowControl);
          }
        }
      );
    }

    /// <summary>
    /// The body is empty, so every trace message is discarded.
    /// </summary>
    private static void Trace(String s)
    {
    }
  }
}
