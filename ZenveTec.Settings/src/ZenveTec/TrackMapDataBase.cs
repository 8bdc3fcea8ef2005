/*
 * Loads a start/finish circuit database from an XML file under the common application data folder
 * into a read-only list of countries, each holding the circuits whose .CIR file exists under
 * CirBaseFolder. The constructor runs the read under the invariant culture. ReadDataBaseFile walks
 * the XML with nested forward-only loops for the root, country, circuit and splitinfo elements,
 * and calls ExtractSplitInfo for each split element. A caller sets SelectedCountry and
 * PreviewCircuit, and PreviewCircuitFile then rebuilds the same .CIR path the reader checked. Any
 * exception while parsing sets DatabaseReadFailed and keeps the countries completed so far.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Racelogic.DataSource;
using Racelogic.Utilities.Win;
using ZenveTec.Settings.Properties;

namespace ZenveTec
{
  /// <summary>
  /// Class to read the start/finish circuit database
  /// </summary>
  public class TrackMapDataBase : BasePropertyChanged
  {
    #region Public Fields

    /// <summary>
    /// Folder holding the circuit files
    /// </summary>
    public static string CirBaseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Melmevo", "CIR Files");

    #endregion Public Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the TrackMapDataBase class and reads the database
    /// </summary>
    public TrackMapDataBase()
    {
      // The culture is copied by name and restored afterwards, so version, length and combo values
      // in the file parse the same way whatever the user's regional settings are.
      var currentCulture = new CultureInfo(Thread.CurrentThread.CurrentCulture.Name);
      Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
      this.ReadDataBaseFile();
      Thread.CurrentThread.CurrentCulture = currentCulture;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets the countries read from the database
    /// </summary>
    public ReadOnlyCollection<Country> Countries { get; private set; }

    /// <summary>
    /// Gets a value indicating whether reading the database failed
    /// </summary>
    public bool DatabaseReadFailed { get; private set; }

    /// <summary>
    /// Gets or sets the circuit being previewed
    /// </summary>
    public Circuit PreviewCircuit { get; set; }

    /// <summary>
    /// Gets the file of the circuit being previewed
    /// </summary>
    public string PreviewCircuitFile
    {
      get
      {
        // Returns an empty string, not null, until both a country and a circuit are chosen.
        if (this.SelectedCountry == null || this.PreviewCircuit == null)
        {
          return "";
        }

        // This is the same layout the reader tests when loading, e.g. country "A" and circuit "B"
        // give CirBaseFolder\A\B.CIR.
        return Path.Combine(CirBaseFolder, this.SelectedCountry.Name, this.PreviewCircuit.Name + ".CIR");
      }
    }

    /// <summary>
    /// Gets or sets the selected country
    /// </summary>
    public Country SelectedCountry { get; set; }

    /// <summary>
    /// Gets the version of the database
    /// </summary>
    internal System.Version Version { get; private set; }

    /// <summary>
    /// Gets the version of the database as text
    /// </summary>
    public string VersionAsString
    {
      get
      {
        // A file without a version attribute leaves Version at 0.0, and a database that was never
        // read leaves it null; both give null text.
        if (this.Version == null || this.Version.Major <= 0)
        {
          return null;
        }

        // For version "3.2.15" this yields the resource text followed by " V3.2 b15".
        return $"{Hd2Resources.CircuitDatabase} V{this.Version.Major}.{this.Version.Minor} b{this.Version.Build}";
      }
    }

    #endregion Properties

    #region Public Methods

    /// <summary>
    /// Reads the database file
    /// </summary>
    public void ReadDataBaseFile()
    {
      var countries = new List<Country>();
      // The XML file sits beside CirBaseFolder under the same parent folder, not inside it.
      string databaseFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Melmevo", "Start Finish DataBase", "StartFinishDataBase.xml");

      // If either the folder or the XML file is missing, nothing is read, Countries becomes empty
      // and DatabaseReadFailed stays false.
      if (Directory.Exists(CirBaseFolder) && File.Exists(databaseFile))
      {
        using (var reader = new XmlTextReader(databaseFile))
        {
          // With no resolver, DTDs or external entities referenced by the file are not fetched.
          reader.XmlResolver = null;

          string countryName = string.Empty;
          var circuits = new List<Circuit>();
          string circuitName = string.Empty;
          bool isCombo = false;
          // Length is reset only when a new country starts, so a circuit with no length attribute
          // takes the previous circuit's length within the same country.
          int length = 0;
          List<SplitPoint> splits = null;

          try
          {
            while (reader.Read())
            {
              // Nodes before the root element named here are ignored; countries are only looked
              // for inside it.
              if (reader.NodeType == XmlNodeType.Element && reader.Name == "MelmevoStartFinishDatabase")
              {
                // The default Version is 0.0, which VersionAsString treats as no version. A
                // malformed version string throws inside the try and marks the read as failed.
                this.Version = new System.Version();
                string version = reader.GetAttribute("version");
                if (version != null)
                {
                  this.Version = System.Version.Parse(version);
                }

                while (reader.Read())
                {
                  // A country element without a name attribute is passed over, and its circuits
                  // are skipped because this loop only reacts to country elements.
                  if (reader.NodeType == XmlNodeType.Element && reader.Name == "country" && reader.MoveToAttribute("name"))
                  {
                    countryName = reader.Value;
                    circuits.Clear();
                    length = 0;

                    while (reader.Read())
                    {
                      if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "country")
                      {
                        // Countries with no name or no accepted circuit are dropped. Country
                        // copies the list, so clearing circuits afterwards leaves the stored
                        // country intact.
                        if (!string.IsNullOrEmpty(countryName) && circuits.Count > 0)
                        {
                          countries.Add(new Country(countryName, circuits));
                        }

                        countryName = string.Empty;
                        circuits.Clear();
                        break;
                      }

                      if (reader.NodeType == XmlNodeType.Element && reader.Name == "circuit")
                      {
                        isCombo = false;
                        circuitName = string.Empty;

                        if (reader.MoveToAttribute("name"))
                        {
                          // When a circuit name repeats within one country, the first entry is
                          // kept; later ones get an empty name and are not added.
                          bool exists = circuits.Any(c => string.Equals(c.Name, reader.Value));

                          if (!exists)
                          {
                            // Circuits without a matching .CIR file also end up with an empty name
                            // and are discarded.
                            circuitName = File.Exists(Path.Combine(Path.Combine(CirBaseFolder, countryName), reader.Value + ".CIR")) ? reader.Value : string.Empty;
                          }
                        }

                        if (reader.MoveToAttribute("combo"))
                        {
                          // A missing or unparsable value leaves isCombo false; combo circuits are
                          // read but never added.
                          bool.TryParse(reader.Value, out isCombo);
                        }

                        if (reader.MoveToAttribute("length"))
                        {
                          // An unparsable length becomes 0.
                          int.TryParse(reader.Value, out length);
                        }

                        // Each circuit gets a fresh list, and Circuit copies it again on
                        // construction.
                        splits = new List<SplitPoint>();

                        reader.MoveToElement();
                        // A self-closing circuit element has no children and no end tag, so it is
                        // stored here with no splits and the loop moves on.
                        if (reader.IsEmptyElement)
                        {
                          if (!string.IsNullOrEmpty(circuitName) && !isCombo)
                          {
                            circuits.Add(new Circuit(circuitName, length, splits));
                          }

                          continue;
                        }

                        // Reads the circuit's children up to its end tag; only splitinfo elements
                        // are examined.
                        while (reader.Read())
                        {
                          if (reader.NodeType == XmlNodeType.EndElement && string.Equals(reader.Name, "circuit"))
                          {
                            if (!string.IsNullOrEmpty(circuitName) && !isCombo)
                            {
                              circuits.Add(new Circuit(circuitName, length, splits));
                            }

                            break;
                          }

                          // Empty splitinfo elements hold no splits and are ignored.
                          if (reader.NodeType == XmlNodeType.Element && reader.Name == "splitinfo" && !reader.IsEmptyElement)
                          {
                            while (reader.Read())
                            {
                              if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "splitinfo")
                              {
                                break;
                              }

                              if (reader.NodeType == XmlNodeType.Element)
                              {
                                // Child element names are matched case-insensitively against the
                                // SplitType names; an element with an unknown name adds nothing.
                                foreach (object splitType in Enum.GetValues(typeof(SplitType)))
                                {
                                  if (string.Equals(reader.Name, splitType.ToString(), StringComparison.OrdinalIgnoreCase))
                                  {
                                    splits.Add(this.ExtractSplitInfo(reader, (SplitType)splitType));
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
          catch (Exception)
          {
            // Countries finished before the error are still published below; the partly read
            // country is lost.
            this.DatabaseReadFailed = true;
          }
        }
      }

      // This runs on every path, so Countries is never null after a read, and listeners are
      // notified even when the list is empty.
      this.Countries = new ReadOnlyCollection<Country>(countries);
      this.RaisePropertyChanged("Countries");
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Reads a split point from the current element
    /// </summary>
    /// <param name="reader">Reader positioned on the split element</param>
    /// <param name="splitType">Type of the split</param>
    /// <returns>The split point</returns>
    private SplitPoint ExtractSplitInfo(XmlTextReader reader, SplitType splitType)
    {
      string name = string.Empty;
      LatitudeMinutes latitude = default(LatitudeMinutes);
      LatitudeMinutes oldLatitude = default(LatitudeMinutes);
      LongitudeMinutes longitude = default(LongitudeMinutes);
      LongitudeMinutes oldLongitude = default(LongitudeMinutes);

      if (reader.MoveToAttribute("name"))
      {
        name = reader.Value;
      }

      // A missing coordinate attribute leaves the default value. A non-numeric one makes
      // double.Parse throw, which fails the whole database read.
      if (reader.MoveToAttribute("lat"))
      {
        // Parsed with the invariant culture.
        latitude = (LatitudeMinutes)double.Parse(reader.Value, CultureInfo.InvariantCulture);
      }

      if (reader.MoveToAttribute("long"))
      {
        longitude = (LongitudeMinutes)double.Parse(reader.Value, CultureInfo.InvariantCulture);
      }

      if (reader.MoveToAttribute("oldlat"))
      {
        oldLatitude = (LatitudeMinutes)double.Parse(reader.Value, CultureInfo.InvariantCulture);
      }

      if (reader.MoveToAttribute("oldlong"))
      {
        oldLongitude = (LongitudeMinutes)double.Parse(reader.Value, CultureInfo.InvariantCulture);
      }

      // SplitPoint takes longitude before latitude, so the argument order here differs from the
      // parsing order above.
      return new SplitPoint(splitType, name, longitude, latitude, oldLongitude, oldLatitude, null);
    }

    #endregion Private Methods
  }
}
