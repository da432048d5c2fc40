using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging
{
	/// <summary>
	/// Writes thread stack traces and exception chains into log text for LogUtility.
	/// </summary>
	public static class ExceptionHelper
	{
		private const string ExceptionTitle = " Exception: ";

		/// <summary>
		/// Stack traces carry file and line where symbols exist.
		/// </summary>
		public const bool UseSymbolInformation = true;

		/// <summary>
		/// Written in place of an exception message that may hold personal data.
		/// </summary>
		public const string AnonymizedExceptionMessage = "(message anonymized)";

		/// <summary>
		/// Writes the description, the thread's name and the frames of the stack trace.
		/// </summary>
		public static void StackTraceToText(ref StringBuilder builder, string description, Thread thread, StackTrace stackTrace)
		{
			if (builder == null)
			{
				builder = new StringBuilder();
			}

			builder.Append(description);
			builder.Append(" Thread: ").Append(thread.Name).AppendLine();
			builder.Append(stackTrace.ToString().TrimEnd()).AppendLine();
		}

		/// <summary>
		/// Writes the description into an empty builder, then the exception and each inner
		/// exception in turn: type, message and stack trace.
		/// </summary>
		public static void GetStackTraceFromException(ref StringBuilder builder, string description, Exception exception)
		{
			if (builder == null)
			{
				builder = new StringBuilder();
			}

			if (builder.Length == 0)
			{
				builder.Append(description);
			}

			for (Exception e = exception; e != null; e = e.InnerException)
			{
				builder.Append(ExceptionTitle).Append(e.GetType().FullName).Append(' ');
				builder.Append(ExceptionInformationRequiresAnonymization(e) ? AnonymizedExceptionMessage : e.Message).AppendLine();
				if (e.StackTrace != null)
				{
					builder.Append(e.StackTrace.TrimEnd()).AppendLine();
				}
			}
		}

		/// <summary>
		/// True when the short form, which shows only the outer message, would lose the cause.
		/// </summary>
		public static bool ExceptionNeedsLog(Exception exception)
		{
			return exception.InnerException != null;
		}

		/// <summary>
		/// True for I/O exceptions, whose messages carry file paths that may name a patient.
		/// </summary>
		public static bool ExceptionInformationRequiresAnonymization(Exception exception)
		{
			return exception is IOException;
		}
	}
}
