using System.Collections.Generic;
using Racelogic.DataSource;

namespace ZenveTec
{
  /// <summary>
  /// Class to hold a circuit read from the start/finish database
  /// </summary>
  public class Circuit
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the Circuit class
    /// </summary>
    /// <param name="name">Name of the circuit</param>
    /// <param name="length">Length of the circuit</param>
    /// <param name="splits">Split points of the circuit</param>
    internal Circuit(string name, int length, List<SplitPoint> splits = null)
    {
      // Name matches the .CIR file name in the country folder, which is how the preview file path
      // is built.
      this.Name = name;
      this.Length = length;
      // Copies the caller's list, so later changes to the list passed in are not seen here; a null
      // list gives an empty split list.
      this.Splits = splits == null ? new List<SplitPoint>() : new List<SplitPoint>(splits);
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets the name of the circuit
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Gets the length of the circuit
    /// </summary>
    public int Length { get; private set; }

    /// <summary>
    /// Gets the split points of the circuit
    /// </summary>
    public List<SplitPoint> Splits { get; private set; }

    #endregion Properties
  }
}
