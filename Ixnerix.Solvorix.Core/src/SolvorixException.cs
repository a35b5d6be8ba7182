using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Diagnostics.CodeAnalysis;

namespace Ixnerix.Solvorix.Core
{
	/// <summary>
	/// Represents the most basic SolvorixException
	/// </summary>
	[Serializable]
	public class SolvorixException
		: ApplicationException
	{
		/// <summary>
		/// Static, so both settings apply to every instance in the AppDomain.
		/// </summary>
		private static bool sendErrorReport;
		private static string signalationEmailAddress;
		private Entity entity;

		public static string SignalationEmailAddress
		{
			get { return signalationEmailAddress; }
			set { signalationEmailAddress = value; }
		}

		/// <summary>
		/// Each assignment of true subscribes another handler, and false never removes one. After
		/// false, earlier handlers still count exceptions but send no mail.
		/// </summary>
		public static bool SendErrorReport
		{
			get { return sendErrorReport; }
			set
			{
				sendErrorReport = value;
				//register any non-solvorix exceptions thrown and throw an ignitoexception with the same content
				if (sendErrorReport) AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(delegate(object sender, UnhandledExceptionEventArgs e)
				{
					//assumes the original exception type!=SolvorixException
					Exception ex = e.ExceptionObject as Exception;
					// An SolvorixException already reported itself when constructed, so it is
					// skipped to avoid a second report.
					if (ex is SolvorixException) return;
					// Constructing is enough: the constructor runs SendSignalation, which mails a
					// report with ex as the inner exception. The object is never thrown.
					var cex = new SolvorixException(Messages.NonSolvorixExceptionHasOccurred, ex);
				});
			}
		}

		public Entity Entity
		{
			get { return entity; }
			protected set { entity = value; }
		}

		/// <summary>
		/// Every public constructor signals, so creating an instance counts it and may send mail
		/// even if it is never thrown.
		/// </summary>
		public SolvorixException()
		{
			SendSignalation();
		}

		public SolvorixException(string message)
			: base(message)
		{
			SendSignalation();
		}

		public SolvorixException(string message, Exception inner)
			: base(message, inner)
		{
			SendSignalation();
		}

		public SolvorixException(string formatString, params object[] parameters)
			: base(string.Format(formatString, parameters))
		{
			SendSignalation();
		}

		
		/// <summary>
		/// Deserialization does not signal, so copies are neither counted nor mailed.
		/// </summary>
		protected SolvorixException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ 
		}

		/// <summary>
		/// Builds the mailed report: environment, this exception, stack frames, the inner-exception
		/// chain, and properties not declared by Exception.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();

			if (this != null)
			{
				builder.Append("Ixnerix Solvorix Error report\r\n")
					.Append("-----------------------------------------------------\r\n")
					.Append(Environment.NewLine)
					.AppendFormat("SALT: {0}-{1}/{2}", Environment.MachineName, Environment.UserName, DateTime.Now.ToUniversalTime())
					.Append("Workstation: ").Append(Environment.MachineName).Append(Environment.NewLine)
					.AppendFormat("OS version: {0}\r\n", Environment.OSVersion)
					.AppendFormat("Processors: {0:N0} Domain version: {1}\r\n", Environment.ProcessorCount, SolvorixAssemblyInformation.AssemblyVersion)
					.AppendFormat("CLR Version: {0} Verbose tracing enabled: {1}\r\n", Environment.Version, SolvorixAssemblyInformation.VerboseTracingEnabled)
					.Append(FormatException(this))
					.Append(Environment.NewLine).Append("Call Stack:\r\n------------------------------\r\n\r\n");

				//add the calling stacktrace (the first one should always be the StackTrace not the error report creation !)
				StackTrace trace = new StackTrace(this);

				// StackTrace(this) reflects where the exception was thrown. When reached from the
				// constructor nothing has been thrown yet, so the frames are those of the code that
				// creates the exception, after the frames of this report and the constructors.
				int first = 0;
				if (trace.FrameCount == 0)
				{
					trace = new StackTrace(true);
					while (first < trace.FrameCount && typeof(SolvorixException).IsAssignableFrom(trace.GetFrame(first).GetMethod().DeclaringType))
						first++;
				}

				for (int i = first; i < trace.FrameCount; i++)
				{
					StackFrame frame = trace.GetFrame(i);
					builder.AppendFormat("Frame {0:N0} Method Name:{1}\r\n", i - first, GetTargetMethodFormat(frame.GetMethod()))
						.AppendFormat("\t\tFile Name: {0}\r\n", frame.GetFileName())
						.AppendFormat("\t\tColumn & Line: {0},{1}\r\n", frame.GetFileColumnNumber(), frame.GetFileLineNumber())
						.AppendFormat("\t\tCIL Offset: {0}\r\n", frame.GetILOffset())
						.AppendFormat("\t\tNative Offset: {0}\r\n", frame.GetNativeOffset());
				}

				if (InnerException != null)
				{
					builder.Append("\r\nInner Exception(s)\r\n------------------------------\r\n\r\n");

					// Depth starts at 0 for the direct inner exception and increases along the
					// chain.
					Exception inner = InnerException;
					int innerExceptionsFound = 0;
					while (inner != null)
					{
						builder.AppendFormat("Depth: {0}", innerExceptionsFound).Append(Environment.NewLine)
							.Append(FormatException(inner));
						inner = inner.InnerException;
						innerExceptionsFound++;
					}
				}

				//Proceed with writing the custom fields
				builder.Append("\r\nCustom properties\r\n------------------------------\r\n\r\n");

				//if this is an Exception derived object then its own properties must be skipped
				Type solvorixExceptionType = typeof(Exception);
				// Properties whose name exists on Exception are skipped, so Entity and other added
				// properties are listed.
				foreach (PropertyInfo info in this.GetType().GetProperties())
				{
					//do not use the enttire collection of properties exposed by <source>Exception</source>
					if (solvorixExceptionType.GetProperty(info.Name) == null)
						builder.AppendFormat("{0}:{1}\r\n", info.Name, info.GetValue(this, null));
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// The counter is incremented before the flag check, so every instance is counted whether
		/// or not mail is sent.
		/// </summary>
		private void SendSignalation()
		{
			Interlocked.Increment(ref GatewayMonitor.Exceptions);
			//tells the monitor a tick for time-to-time signalation has to be updated
			if (!sendErrorReport) return;
			string subject = string.Format("Solvorix exception {0}:{1}:{2}", Environment.UserDomainName, Environment.MachineName, Environment.UserName);
			MailAgent.SendMail(SignalationEmailAddress, string.Empty, ToString(), subject);
		}

		/// <summary>
		/// Uses local time, while the SALT line in ToString uses UTC.
		/// </summary>
		private static string FormatException(Exception ex)
		{
			StringBuilder builder = new StringBuilder();

			builder.Append(Environment.NewLine)
				.AppendFormat("\r\nTarget Method: {0} \r\n\r\n", GetTargetMethodFormat(ex.TargetSite))
				.Append(Environment.NewLine)
				.Append("Date/Time: ").Append(DateTime.Now.ToString("F")).Append(Environment.NewLine)
				.Append("Type: ").Append(ex.GetType().FullName).Append(Environment.NewLine)
				.Append("Message: ").Append(ex.Message).Append(Environment.NewLine)
				.Append("Source: ").Append(ex.Source).Append(Environment.NewLine)
				.Append(Environment.NewLine);

			return builder.ToString();
		}

		/// <summary>
		/// Parameter type names follow the method name directly, separated by ", ".
		/// </summary>
		private static string GetTargetMethodFormat(MethodBase method)
		{
			// TargetSite is null when the exception has not been thrown.
			if (method == null) return "Can not reflect the target fillMethodInfo.";
			var builder = new StringBuilder();
			builder.AppendFormat("[{0}] {1}.{2}", method.DeclaringType.Assembly.GetName().Name, method.DeclaringType, method.Name);
			//try to build the parameter info
			var parameters = method.GetParameters();
			for (int i = 0; i < parameters.Length; i++)
			{
				var parameter = parameters[i];
				builder.Append(parameter.ParameterType.FullName);
				if (i < parameters.Length - 1) builder.Append(", ");
			}
			return builder.ToString();
		}
	}
}
