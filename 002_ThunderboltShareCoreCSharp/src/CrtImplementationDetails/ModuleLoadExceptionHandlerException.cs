using System;
using System.Runtime.Serialization;
using System.Security;

namespace CrtImplementationDetails;

/// <summary>
///     Exception that is thrown when a fatal error occurs while executing a C++ module initialization failure handler.
/// </summary>
[Serializable]
internal class ModuleLoadExceptionHandlerException : ModuleLoadException
{
	/// <summary>
	///     String format used for ToString().
	/// </summary>
	private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

	/// <summary>
	/// Kept apart from InnerException. InnerException is the primary load failure, and this field
	/// holds the failure raised while that one was being handled.
	/// </summary>
	private Exception m_nestedException;

	/// <summary>
	///     Initializes a new instance of the <see cref="ModuleLoadExceptionHandlerException" /> class from serialized data.
	/// </summary>
	/// <param name="info"> The serialization information. </param>
	/// <param name="context"> The streaming context. </param>
	protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
		// The key must match the one written in GetObjectData, or deserialization throws.
		// GC.KeepAlive(this) keeps the instance reachable until the end of the method.
		NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
		GC.KeepAlive(this);
	}

	/// <summary>
	///     Initializes a new instance of the <see cref="ModuleLoadExceptionHandlerException" /> class.
	/// </summary>
	/// <param name="message"> The message that describes the error. </param>
	/// <param name="innerException"> The exception that is the cause of the current exception. </param>
	/// <param name="nestedException"> The exception that is the cause of the current exception's inner exception. </param>
	public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
	{
		NestedException = nestedException;
	}

	/// <summary>
	///     The exception that occurred while handling the primary exception.
	/// </summary>
	public Exception NestedException
	{
		get
		{
			return m_nestedException;
		}
		set
		{
			m_nestedException = value;
		}
	}

	/// <summary>
	///     Creates and returns a string representation of the current exception.
	/// </summary>
	/// <returns>A string representation of the current exception.</returns>
	public override string ToString()
	{
		string inner = InnerException?.ToString() ?? string.Empty;
		string nested = NestedException?.ToString() ?? string.Empty;
		// A null inner or nested exception gives an empty section instead of throwing. The output
		// is the type and message, then the primary exception and then the nested one, each
		// between start and end marker lines.
		string result = string.Format(formatString, GetType(), Message ?? string.Empty, inner, nested);
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	///     Sets the <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with information about the exception,
	///     including the nested exception.
	/// </summary>
	/// <param name="info">
	///     The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object
	///     data about the exception being thrown.
	/// </param>
	/// <param name="context">
	///     The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual
	///     information about the source or destination.
	/// </param>
	[SecurityCritical]
	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);
		// Stored under the declared type Exception, so any derived nested exception can be read
		// back with the same key and type.
		info.AddValue("NestedException", NestedException, typeof(Exception));
		GC.KeepAlive(this);
	}
}
