namespace ZenveTec
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;

  /// <summary>
  /// This has been created to reduce the number of lines of code required to append to a StringBuilder.
  /// </summary>
  public static class StringBuilderExtensions
  {
    /// <summary>
    /// This is an extension to the StringBuilder class to add the ability to specify that a StringBuilder statement
    /// will only occur when a predicat is met.
    /// </summary>
    /// <param name="this">The string builder object this extension is applied to.</param>
    /// <param name="predicate">The predicate for which to process a statement if it returns true.</param>
    /// <param name="fn">The statement applied to the string builder object if the predicate returns true.</param>
    /// <returns>The output string.</returns>
    public static StringBuilder When(this StringBuilder @this, Func<bool> predicate, Func<StringBuilder, StringBuilder> fn)
    {
      // The predicate is evaluated at call time, and the same builder is returned either way, so
      // calls can keep chaining.
      return predicate() ? fn(@this) : @this;
    }

    /// <summary>
    /// This is an extension to the StringBuilder class to add the ability to append a sequence of strings or 
    /// other objects using a nominated Func.
    /// </summary>
    /// <typeparam name="T">The type of strings or objects to be appended.</typeparam>
    /// <param name="this">The string builder object this extension is applied to.</param>
    /// <param name="sequence">The sequence to be processed.</param>
    /// <param name="fn">The statement applied to the string builder object plan an iterm of the sequence.</param>
    /// <returns>The output string.</returns>
    public static StringBuilder AppendSequence<T>(this StringBuilder @this, IEnumerable<T> sequence, Func<StringBuilder, T, StringBuilder> fn)
    {
      // The fn delegate must return the builder it is given so that the next item is appended to
      // it. An empty sequence returns the builder unchanged.
      return sequence.Aggregate(@this, fn);
    }

    /// <summary>
    /// This is an extension to the StringBuilder class to add the ability to append a formatted line.
    /// </summary>
    /// <param name="this">The string builder object this extension is applied to.</param>
    /// <param name="format">The format string to be appended.</param>
    /// <param name="args">The arguments required for the format.</param>
    /// <returns>The output string.</returns>
    public static StringBuilder AppendFormattedLine(this StringBuilder @this, string format, params object[] args)
    {
      // The line terminator is Environment.NewLine, added after the formatted text.
      return @this.AppendFormat(format, args).AppendLine();
    }
  }
}
