/*
 * Builds and sends plain mail messages over SMTP, and renders an exception as a multi-line text
 * report. Delivery settings live in static fields shared by every caller, and each SendMail call
 * reads them when it builds its message and client, so they must be set before sending. A change
 * to them affects every later call in the process. ExceptionToString relies on
 * GetTargetMethodFormat to print both the throwing method and each stack frame in one shared
 * signature format.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Ixnerix.Solvorix.Core {
  /// <summary>
  /// Utility class that allows for batch sending of emails.
  /// </summary>
  public static class MailAgent {

    /// <summary>
    /// Sender address used as the From of every message; MailAddress rejects a malformed value when
    /// SendMail runs, not when it is set.
    /// </summary>
    private static string sourceAddress = "";
    private static string password = "";
    private static string username = "";
    /// <summary>
    /// Default SMTP server and submission port, paired with SSL on by default; all three can be
    /// changed only through their properties or by editing these values.
    /// </summary>
    private static string host = "smtp.gmail.com";
    private static int port = 587;
    private static bool useSsl = true;

    [XmlAttribute("useSsl")]
    public static bool UseSsl {
      get { return MailAgent.useSsl; }
      set { MailAgent.useSsl = value; }
    }

    [XmlAttribute("port")]
    public static int Port {
      get { return MailAgent.port; }
      set { MailAgent.port = value; }
    }
    
    public static string Password {
      get { return MailAgent.password; }
      set { MailAgent.password = value; }
    }
    
    public static string Username {
      get { return MailAgent.username; }
      set { MailAgent.username = value; }
    }

    [XmlAttribute("sourceAddress")]
    public static string SourceAddress {
      get { return MailAgent.sourceAddress;}
      set { MailAgent.sourceAddress = value; }
    }

    /// <summary>
    /// Sends an email message to the supplied recipients.
    /// </summary>
    /// <param name="destinationAddress">Semicolon separated list of recipients.</param>
    /// <param name="ccDestinationAddress">Semicolon separated list of carbon copy recipients.</param>
    /// <param name="body">The message body.</param>
    /// <param name="subject">The message subject.</param>
    public static void SendMail(string destinationAddress, string ccDestinationAddress, string body, string subject) {
      try {
        MailMessage message = new MailMessage();
        string[] addresses = destinationAddress.Split(';');

        foreach (string item in addresses) {
          string trimmedItem = item.Trim();
          if (!string.IsNullOrEmpty(trimmedItem))
            message.To.Add(trimmedItem);
        }

        addresses = ccDestinationAddress.Split(';');
        foreach (string item in addresses) {
          string trimmedItem = item.Trim();
          if (!string.IsNullOrEmpty(trimmedItem))
            message.CC.Add(trimmedItem);
        }

        message.Subject = subject;
        message.From = new MailAddress(MailAgent.sourceAddress);
        message.Body = body;

        // A new client is created on each call, so changed settings apply to the next send.
        SmtpClient client = new SmtpClient(MailAgent.host);
        client.Credentials = new System.Net.NetworkCredential(MailAgent.username, MailAgent.password);
        client.Port = MailAgent.port;
        client.DeliveryMethod = SmtpDeliveryMethod.Network;
        client.EnableSsl = MailAgent.useSsl;

        // Any failure here or while building the message is passed on to the caller by both catch
        // blocks.
        client.Send(message);
      }
      catch (SmtpException) {
        throw;
      }
      catch (Exception) {
        throw;
      }
    }

    /// <summary>
    /// Composites an exception message that can be sent by mail,
    /// to streams, or written to the log file
    /// </summary>
    public static string ExceptionToString(Exception targetException) {
      if (targetException == null) {
        // A null argument is reported as NullReferenceException rather than ArgumentNullException.
        throw new NullReferenceException("Target exception is null");
      }
      StringBuilder sb = new StringBuilder();
      sb
        .Append("EXCEPTION INFORMATION")
        .Append(Environment.NewLine)
        .Append(Environment.NewLine)
        .Append("Date/Time: ")
        .Append(DateTime.Now.ToString("F"))
        .Append(Environment.NewLine)
        .Append("Type: ")
        .Append(targetException.GetType().FullName)
        .Append(Environment.NewLine)
        .Append("Message: ")
        .Append(targetException.Message)
        .Append(Environment.NewLine)
        .Append("Source: ")
        .Append(targetException.Source)
        .Append(Environment.NewLine)
        .Append("Target Method: ")
        .Append(MailAgent.GetTargetMethodFormat(targetException.TargetSite))
        .Append(Environment.NewLine)
        .Append(Environment.NewLine)
        .Append("Call Stack:")
        .Append(Environment.NewLine);

      // Stack trace
      StackTrace trace = new StackTrace(targetException);
      // Writes one indented block per frame of the exception's own stack trace, each giving the
      // method signature, file, column, line, CIL offset and native offset.
      int i = 0;
      StackFrame curFrame;
      for (; i < trace.FrameCount; i++) {
        curFrame = trace.GetFrame(i);
        sb
          .Append("\t")
          .Append("Method Name: ")
          .Append(MailAgent.GetTargetMethodFormat(curFrame.GetMethod()))
          .Append(Environment.NewLine)
          .Append("\t")
          .Append("\t")
          .Append("File Name: ")
          .Append(curFrame.GetFileName())
          .Append(Environment.NewLine)
          .Append("\t")
          .Append("\t")
          .Append("Column: ")
          .Append(curFrame.GetFileColumnNumber())
          .Append(Environment.NewLine)
          .Append("\t")
          .Append("\t")
          .Append("Line: ")
          .Append(curFrame.GetFileLineNumber())
          .Append(Environment.NewLine)
          .Append("\t")
          .Append("\t")
          .Append("CIL Offset: ")
          .Append(curFrame.GetILOffset())
          .Append(Environment.NewLine)
          .Append("\t")
          .Append("\t")
          .Append("Native Offset: ")
          .Append(curFrame.GetNativeOffset())
          .Append(Environment.NewLine)
          .Append(Environment.NewLine);
      }

      // Inner Exceptions detail
      sb.Append("Inner Exception(s)").Append(Environment.NewLine);
      Exception innerException = targetException.InnerException;

      // Follows the InnerException chain to its end but lists only each type's full name, not its
      // message or trace.
      while (innerException != null) {
        sb.Append("\t").Append("Exception: ").Append(innerException.GetType().FullName).Append(Environment.NewLine);
        innerException = innerException.InnerException;
      }

      // Properties not declared on System.Exception
      sb.Append(Environment.NewLine).Append("Custom Properties").Append(Environment.NewLine);

      Type exceptionType = typeof(Exception);
      foreach (PropertyInfo curProp in targetException.GetType().GetProperties()) {
        // Keeps only properties whose name System.Exception lacks. For an ArgumentException,
        // ParamName is listed, while Message and StackTrace are left out.
        if (exceptionType.GetProperty(curProp.Name) == null) {
          sb
            .Append("\t")
            .Append(curProp.Name)
            .Append(": ")
            .Append(curProp.GetValue(targetException, null))
            .Append(Environment.NewLine);
        }
      }

      return sb.ToString();
    }

    private static string GetTargetMethodFormat(MethodBase method) {
      if (method == null)
        return "Can not reflect the target fillMethodInfo.";

      StringBuilder sb = new StringBuilder();

      // Produces "[Assembly]Namespace.Type::Method(params)". For example, Foo(int, string) on N.C
      // in assembly A gives "[A]N.C::Foo(System.Int32, System.String)".
      sb
        .Append("[")
        .Append(method.DeclaringType.Assembly.GetName().Name)
        .Append("]")
        .Append(method.DeclaringType)
        .Append("::")
        .Append(method.Name)
        .Append("(");

      ParameterInfo[] parameters = method.GetParameters();
      for (int i = 0; i < parameters.Length; i++) {
        ParameterInfo curParam = parameters[i];
        sb.Append(curParam.ParameterType.FullName);
        // The separator goes only between parameters, so a parameterless method renders as "()".
        if (i < parameters.Length - 1) {
          sb.Append(", ");
        }
      }

      sb.Append(")");

      return sb.ToString();
    }
  }
}
