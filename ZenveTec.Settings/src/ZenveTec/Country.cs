using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZenveTec
{
  /// <summary>
  /// Class to hold a country and its circuits
  /// </summary>
  public class Country
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the Country class
    /// </summary>
    /// <param name="name">Name of the country</param>
    /// <param name="circuits">Circuits in the country</param>
    internal Country(string name, IList<Circuit> circuits)
    {
      // Name is also the sub-folder of the CIR base folder that holds this country's circuit
      // files.
      this.Name = name;
      // Copies the circuits, because the reader clears and reuses its list for each country after
      // this constructor returns.
      var circuitList = new List<Circuit>(circuits);
      this.Circuits = new ObservableCollection<Circuit>(circuitList);
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets the name of the country
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Gets the circuits in the country
    /// </summary>
    public ObservableCollection<Circuit> Circuits { get; private set; }

    #endregion Properties
  }
}
