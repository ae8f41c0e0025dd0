namespace WE.Deploy.Parsers;

/// <summary>
/// Exception that is thrown by a parser to inform about errors that occur while parsing the source.
/// </summary>
public class ParseException : Exception
{
    /// <summary>
    /// Gets the path to the file containing the source data that could not be parsed.
    /// </summary>
    public string SourceFile { get; }

    /// <summary>
    /// Gets the line number in the source file where the bad value was found.
    /// </summary>
    public int SourceLine { get; }

    /// <summary>
    /// Initializes a new instance of the ParseException with file name and line number info.
    /// </summary>
    /// <param name="message">A message that describes the error</param>
    /// <param name="sourceFile">The source file.</param>
    /// <param name="line">The line number where the exception occured.</param>
    public ParseException(string message, string sourceFile, int line)
        : this(message, sourceFile, line, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the ParseException with file name, line number anf inner exception info.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="sourceFile">The source file.</param>
    /// <param name="sourceLine">The source line.</param>
    /// <param name="inner">The inner.</param>
    public ParseException(string message, string sourceFile, int sourceLine, Exception inner) : base(message, inner)
    {
        SourceFile = sourceFile;
        SourceLine = sourceLine;
    }

    /// <summary>
    /// Returns the fully qualified name of this exception and its stack trace.
    /// </summary>
    /// <returns>A string representation of this exception.</returns>
    public override string ToString()
    {
        return $"{base.ToString()}{Environment.NewLine}SourceFile: {SourceFile}{Environment.NewLine}SourceLine: {SourceLine}";
    }
}
