/*
 * Reporting base shared by background workers: every instance raises the same static message,
 * status and file-created events, each under its own lock, so handlers for one event are never
 * called concurrently from here. Messages pass through a static flag filter, and the ClassMethod
 * flag also prefixes them with the calling type and method. DangerousEventsHandlesSet prepares a
 * COM wait on a single manual-reset event and must run before DangerousEventsHandlesWait. Time and
 * exception helpers give fixed text layouts for log lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace ResultsExplorer.Sdx
{
  public abstract class SdxWorker
  {
    // Static events ------------------------------------------------------------
    public delegate void MessageSentHandler(string text);
    public static event MessageSentHandler OnMessageSent = null;

    public delegate void StatusChangedHandler(string text, int progress, int progressMax);
    public static event StatusChangedHandler OnStatusChanged = null;

    public delegate void FileCreatedHandler(List<string> path);
    public static event FileCreatedHandler OnFileCreated = null;

    // Static locker objects ----------------------------------------------------
    private static readonly object syncMessageSent = new object();
    private static readonly object syncStatusChanged = new object();
    private static readonly object syncFileCreated = new object();

    // Constants ----------------------------------------------------------------
    private const string FormatMessageClassMethodInfo = "[{0}::{1}] {2}";
    /// <summary>
    /// Hours, minutes, seconds and milliseconds, for example 14:05:09:042.
    /// </summary>
    private const string FormatMessageTime = "{0:HH:mm:ss:fff}";
    private const string FormatException = "********** EXCEPTION: {0}\nStack trace: {1}";

    /// <summary>
    /// Filter bits: All lets every message through, AllNodes and AllResults widen to their node and
    /// result kinds, and ClassMethod adds the caller prefix.
    /// </summary>
    [Flags]
    public enum EMessageFilter : int
    {
      None          = 0x0000,
      GeneralInfo   = 0x0001,
      All           = 0x0002,
      AllNodes      = 0x0004,
      AllResults    = 0x0008,
      SurfaceNodes  = 0x0010,
      BarNodes      = 0x0020,
      SurfaceResults = 0x0040,
      BarResults    = 0x0080,
      LoadCases     = 0x0100,
      Reactions     = 0x0200,
      Robot         = 0x0400,
      ClassMethod   = 0x0800,
      ThreadInfo    = 0x1000
    }

    /// <summary>
    /// The raw handle stays valid only while waitHandlesEvent is alive, which is why the event is
    /// held in a field.
    /// </summary>
    private nint[] waitHandles;
    private ManualResetEvent waitHandlesEvent;

    public static EMessageFilter MessageFilter { set; get; }

    internal static void MessageInvoke(EMessageFilter messageType, string message)
    {
      if (!MessageCanSend(messageType))
      {
        return;
      }

      if (null != OnMessageSent)
      {
        lock (syncMessageSent)
        {
          // Each message is sent with a trailing newline.
          OnMessageSent(message + Environment.NewLine);
        }
      }
    }

    internal static bool MessageCanSend(EMessageFilter messageType)
    {
      // Every bit of messageType must be in the filter; a None message type therefore always
      // passes.
      if ((MessageFilter & messageType) == messageType)
      {
        return true;
      }
      else
      {
        if ((MessageFilter & EMessageFilter.All) == EMessageFilter.All)
        {
          return true;
        }
        else
        {
          if (MessageFilter == EMessageFilter.None)
          {
            return false;
          }
          else
          {
            // Example: with the filter set to AllNodes alone, BarNodes fails the bit test, the
            // filter has no All bit and is not None, so the recursive call tests AllNodes against
            // itself and passes.
            if (messageType == EMessageFilter.BarNodes ||
                messageType == EMessageFilter.SurfaceNodes)
            {
              return (MessageCanSend(EMessageFilter.AllNodes));
            }

            if (messageType == EMessageFilter.BarResults           ||
                messageType == EMessageFilter.SurfaceResults       ||
                messageType == EMessageFilter.Reactions)
            {
              return (MessageCanSend(EMessageFilter.AllResults));
            }

            return false;
          }
        }
      }
    }

    internal static bool MessageCanSendMethodInfo()
    {
      return ((MessageFilter & EMessageFilter.ClassMethod) == EMessageFilter.ClassMethod);
    }

    protected bool SendMessage_CanAddClassMethodInfo()
    {
      return (MessageCanSendMethodInfo());
    }

    protected bool SendMessage_CanSend(EMessageFilter messageType)
    {
      return (MessageCanSend(messageType));
    }

    protected void SendMessage(EMessageFilter messageType, string message, MethodBase method)
    {
      SendMessage(messageType, message, FormatMessageClassMethodInfo, method);
    }

    protected void SendMessage(EMessageFilter messageType, string message, string format, MethodBase method)
    {
      try
      {
        if (SendMessage_CanAddClassMethodInfo())
        {
          // The prefixed form is [type::method] message; if building it throws, for instance on a
          // null method, the catch falls through to the plain message.
          SendMessage(messageType, string.Format(format, method.ReflectedType.ToString(),
                                                         method.Name,
                                                         message));
          return;
        }
      }
      catch
      { }

      SendMessage(messageType, message);
    }

    protected void SendMessage(EMessageFilter messageType, string message)
    {
      MessageInvoke(messageType, message);
    }

    [DllImport("ole32.dll")]
    protected static extern int CoWaitForMultipleHandles(uint flags,
                                                       uint timeout,
                                                       uint handles,
                                        [In] nint[] pointerHandles,
                                            out uint index);

    protected void DangerousEventsHandlesSet()
    {
      waitHandlesEvent = new ManualResetEvent(false);
      // DangerousGetHandle hands back the raw handle without adding a reference to it.
      waitHandles      = new nint[] { waitHandlesEvent.SafeWaitHandle.DangerousGetHandle() };
    }

    protected void DangerousEventsHandlesWait()
    {
      uint index; 

      // Waits on the single event with zero flags and a zero-millisecond timeout; both the result
      // code and the signalled index are discarded.
      CoWaitForMultipleHandles(0, 0, Convert.ToUInt32(waitHandles.Length), waitHandles, out index);
    }

    protected void SendStatusInfo(string info, int progress, int progressMax)
    {
      if (null != OnStatusChanged)
      {
        lock (syncStatusChanged)
        {
          OnStatusChanged(info, progress, progressMax);
        }
      }
    }

    protected internal static void FileCreatedInvoke(string path)
    {
      List<string> paths = new List<string>();
      // Wraps the single path in a list so that both overloads raise the same event.
      paths.Add(path);

      FileCreatedInvoke(paths);
    }

    protected internal static void FileCreatedInvoke(List<string> paths)
    {
      if (null != OnFileCreated)
      {
        lock (syncFileCreated)
        {
          OnFileCreated(paths);
        }
      }
    }

    protected void SendFileCreated(List<string> paths)
    {
      FileCreatedInvoke(paths);
    }

    protected void SendFileCreated(string path)
    {
      FileCreatedInvoke(path);
    }

    protected string GetFormattedTime(DateTime time)
    {
      try
      {
        return string.Format(FormatMessageTime, time);
      }
      catch
      {
        // Falls back to the culture's short time pattern if the custom format throws.
        return time.ToShortTimeString();
      }
    }

    protected string GetFormattedTime(TimeSpan time)
    {
      // The span's ticks become a time of day, so 1 h 2 min 3.004 s prints 01:02:03:004, and spans
      // of a day or more lose their whole days.
      return GetFormattedTime(new DateTime(time.Ticks));
    }

    protected string GetFormattedException(Exception ex)
    {
      if (null == ex)
      {
        return string.Empty;
      }

      // A fixed banner with the message, then the stack trace on a new line.
      return string.Format(FormatException, ex.Message, ex.StackTrace);
    }
  }
}
