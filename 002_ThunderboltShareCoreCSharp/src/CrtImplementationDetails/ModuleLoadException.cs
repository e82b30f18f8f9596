using System;
using System.Runtime.Serialization;

namespace CrtImplementationDetails;

/// <summary>
///     Exception that is thrown when a module (assembly) fails to load due to a failure to run Module Initializers (of any kind).
/// </summary>
[Serializable]
internal class ModuleLoadException : Exception
{
	/// <summary>
	///     Value that should precede the display of the stack trace of a nested exception, if one is associated with this exception.
	/// </summary>
	public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

	/// <summary>
	///     Initializes a new instance of the <see cref="ModuleLoadException" /> class from serialized data.
	/// </summary>
	/// <param name="info"> The serialization information. </param>
	/// <param name="context"> The streaming context. </param>
	protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}

	/// <summary>
	///     Initializes a new instance of the <see cref="ModuleLoadException" /> class.
	/// </summary>
	/// <param name="message"> The message that describes the error. </param>
	/// <param name="innerException"> The exception that is the cause of the current exception. </param>
	public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
	{
	}

	/// <summary>
	///     Initializes a new instance of the <see cref="ModuleLoadException" /> class.
	/// </summary>
	/// <param name="message"> The message that describes the error. </param>
	public ModuleLoadException(string message) : base(message)
	{
	}
}
