/*
 * Builds the list of countries and circuits offered for selection from an XML start/finish
 * database kept under the common application data folder. TrackMapDataBase reads that file in its
 * constructor, walking the elements in one forward-only pass. Each named country collects circuit
 * entries, and a circuit is kept only if it is not a combo, does not repeat a name already kept in
 * that country, and has a matching .CIR file in that country's folder under CirBaseFolder. Split
 * points inside a circuit's splitinfo element become SplitPoint objects through ExtractSplitInfo.
 * The result is published read-only through Countries with a change notification, and
 * SelectedCountry plus PreviewCircuit locate the chosen circuit's file.
 */
using Racelogic.DataSource;
using Racelogic.Utilities.Win;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml;

namespace ZenveTec
   {
   /// <summary>
   /// A circuit as read from the database: its name, the value of its length attribute and the
   /// split points taken from its splitinfo element.
   /// </summary>
   public class Circuit
      {

      #region Publics

      public string     Name   { get; private set; }

      public int        Length { get; private set; }

      public List<SplitPoint>      Splits { get; private set; }

      #endregion

      #region Constructors

      internal Circuit (string name, int length, List<SplitPoint> splits = null)
         {
         Name   = name;
         Length = length;
         // Copies the given splits, so later changes to the caller's list do not reach Splits; a
         // null argument gives an empty list rather than null.
         this.Splits = splits == null ? new List<SplitPoint>() : new List<SplitPoint>(splits);
         }

      #endregion

      }

   public class TrackMapDataBase : BasePropertyChanged
      {

      #region Internals

      /// <summary>
      /// Root of the .CIR files, with one subfolder per country name; both the reader's file check
      /// and PreviewCircuitFile build their paths from it.
      /// </summary>
      internal static string                        CirBaseFolder      = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Racelogic", "CIR Files");

      internal Circuit                              PreviewCircuit     { get; set; }

      /// <summary>
      /// Empty string until both a country and a circuit are chosen; otherwise that circuit's file
      /// in the country's folder, so country X and circuit Y give CirBaseFolder\X\Y.CIR.
      /// </summary>
      internal string                               PreviewCircuitFile => SelectedCountry == null || PreviewCircuit == null ? "" : Path.Combine(CirBaseFolder, SelectedCountry.Name, PreviewCircuit.Name + ".CIR");

      internal Country                              SelectedCountry    { get; set; }

      /// <summary>
      /// Set from the root element's version attribute; it stays null if no root element was read,
      /// and is 0.0 when the root has no such attribute.
      /// </summary>
      internal Version                              Version            { get; private set; }

      /// <summary>
      /// Null unless a version with a major number above zero was read, so a missing attribute
      /// yields no text; version 2.5.7 formats as the resource text followed by V2.5 b7.
      /// </summary>
      internal string                               VersionAsString    => Version  != null && Version.Major > 0 ? string.Format("{0} V{1}.{2} b{3}", ZenveTec.Properties.Resources.CircuitDatabase, Version.Major, Version.Minor, Version.Build) : null;

      #endregion

      #region Publics

      /// <summary>
      /// Replaced as a whole on each read rather than changed in place; it is empty when the folder
      /// or the database file is missing.
      /// </summary>
      public ReadOnlyCollection<Country>            Countries          { get; private set; }

      #endregion

      #region Constructors

      public TrackMapDataBase()
         {
         CultureInfo _originalCulture = new CultureInfo(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
         // The database is parsed under en-GB so the double.Parse calls in ExtractSplitInfo read
         // coordinates with a dot as the decimal separator whatever the user's culture; the user's
         // culture is put back afterwards.
         System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
         ReadDataBaseFile();
         System.Threading.Thread.CurrentThread.CurrentCulture = _originalCulture;
         }

      #endregion

      #region Internal Functions

      /// <summary>
      /// Reads the whole database in one forward pass. Only country elements found after a
      /// RacelogicStartFinishDatabase root element are examined; other element names are skipped.
      /// </summary>
      internal void ReadDataBaseFile()
         {
         List<Country>     countries         = new List<Country>();
         string            _startFinishXML   = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Racelogic", "Start Finish DataBase", "StartFinishDataBase.xml");

         // If either the CIR folder or the XML file is absent, nothing is read and Countries ends
         // up empty.
         if (Directory.Exists(CirBaseFolder) && File.Exists(_startFinishXML))
            {
            using (XmlTextReader reader = new XmlTextReader(_startFinishXML))
               {
               // With no resolver set, the reader does not fetch external DTDs or entities
               // referenced by the file.
               reader.XmlResolver = null;
               string          _countryName      = string.Empty;
               List<Circuit>   _circuits         = new List<Circuit>();
               string          _circuitName      = string.Empty;
               bool            _isCombo          = false;
               int             _length           = 0;
               List<SplitPoint> _splits           = null;

               try
                  {
                  while (reader.Read())
                     {
                     if (reader.NodeType == XmlNodeType.Element)
                        {
                        switch (reader.Name)
                           {
                           case "RacelogicStartFinishDatabase":
                              {
                              Version = new Version();
                              string _versionAsString = reader.GetAttribute("version");
                              // Version.Parse throws on a malformed string, which lands in the
                              // catch below and ends the read.
                              if (_versionAsString != null) { Version = Version.Parse(_versionAsString); }
                              while (reader.Read())
                                 {
                                 if (reader.NodeType == XmlNodeType.Element)
                                    {
                                    switch (reader.Name)
                                       {
                                       case "country":
                                          {
                                          // A country element without a name attribute is skipped,
                                          // and the circuits inside it are not collected.
                                          if (reader.MoveToAttribute("name"))
                                             {
                                             _countryName        = reader.Value;
                                             // One list is reused for every country; clearing it
                                             // here and after each country is possible because the
                                             // Country constructor copies it.
                                             _circuits.Clear();
                                             _length             = 0;
                                             while (reader.Read())
                                                {
                                                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "country")
                                                   {
                                                   // A country left with no usable circuit is dropped,
                                                   // so every listed country has at least one circuit.
                                                   if (!string.IsNullOrEmpty(_countryName) && _circuits.Count > 0) { countries.Add(new Country(_countryName, _circuits)); }
                                                   _countryName                    = string.Empty;
                                                   _circuits.Clear();
                                                   break;
                                                   }
                                                if (reader.NodeType == XmlNodeType.Element && reader.Name == "circuit")
                                                   {
                                                   _isCombo            = false;
                                                   _circuitName        = string.Empty;
                                                   // Captured before moving to the attributes, because
                                                   // on an attribute node IsEmptyElement reports false;
                                                   // a self-closing circuit produces no end element, so
                                                   // it has to be added straight away below.
                                                   bool _isEmptyCircuit = reader.IsEmptyElement;

                                                   if (reader.MoveToAttribute("name"))
                                                      {
                                                      bool _isDuplicate   = false;
                                                      foreach (Circuit _duplicateCircuit in _circuits.Where(c => string.Equals(c.Name, reader.Value)))
                                                         {
                                                         _isDuplicate    = true;
                                                         break;
                                                         }
                                                      if (!_isDuplicate)
                                                         {
                                                         // The name is kept only if <country>\<name>.CIR
                                                         // exists under CirBaseFolder; otherwise, as for a
                                                         // duplicate, _circuitName stays empty and the
                                                         // circuit is left out.
                                                         _circuitName     = File.Exists(Path.Combine(Path.Combine(CirBaseFolder, _countryName), reader.Value + ".CIR")) ? reader.Value : string.Empty;
                                                         }
                                                      }
                                                   if (reader.MoveToAttribute("combo"))
                                                      {
                                                      // A missing or unparsable combo attribute leaves
                                                      // _isCombo false, so the circuit counts as a
                                                      // non-combo.
                                                      bool.TryParse(reader.Value, out _isCombo);
                                                      }
                                                   if (reader.MoveToAttribute("length"))
                                                      {
                                                      int.TryParse(reader.Value, out _length);
                                                      }

                                                   _splits             = new List<SplitPoint>();
                                                   if (_isEmptyCircuit && !string.IsNullOrEmpty(_circuitName) && !_isCombo)
                                                      {
                                                      _circuits.Add(new Circuit(_circuitName, _length, _splits));
                                                      }
                                                   // For a circuit with content, reads up to its end
                                                   // element and adds the circuit there, after any
                                                   // split points have been gathered into _splits.
                                                   while (!_isEmptyCircuit && reader.Read())
                                                      {
                                                      if (reader.NodeType == XmlNodeType.EndElement && string.Equals(reader.Name, "circuit"))
                                                         {
                                                         if (!string.IsNullOrEmpty(_circuitName) && !_isCombo)
                                                            {
                                                            _circuits.Add(new Circuit(_circuitName, _length, _splits));
                                                            }
                                                         break;
                                                         }
                                                      // An empty splitinfo element is skipped, because the
                                                      // loop below would otherwise keep reading past it in
                                                      // search of a splitinfo end element.
                                                      if (reader.NodeType == XmlNodeType.Element && reader.Name == "splitinfo" && !reader.IsEmptyElement)
                                                         {
                                                           while ((reader.NodeType != XmlNodeType.EndElement || reader.Name != "splitinfo") && reader.Read())
                                                           {
                                                               if (reader.NodeType == XmlNodeType.Element)
                                                               {
                                                                   // A child element whose name matches a SplitType
                                                                   // member, ignoring case, becomes one split point of
                                                                   // that type; names matching no member are ignored.
                                                                   foreach (var item in Enum.GetValues(typeof(SplitType)))
                                                                   {
                                                                       if (String.Equals(reader.Name, item.ToString(), StringComparison.OrdinalIgnoreCase))
                                                                       {
                                                                           _splits.Add(ExtractSplitInfo(reader, (SplitType) item));
                                                                       }
                                                                   }
                                                               }
                                                           }
                                                         }
                                                      }
                                                   }
                                                }
                                             }
                                          break;
                                          }
                                       }
                                    }
                                 }
                              break;
                              }
                           }
                        }
                     }
                  }
               catch (Exception)
                  {
                  // Any failure while reading, such as a bad version or coordinate, shows this
                  // message and ends the read, but countries completed before the failure are
                  // still published below.
                  MessageBox.Show(ZenveTec.Properties.Resources.ErrorReadingCircuitDatabase);
                  }

               }
            }

         Countries = new ReadOnlyCollection<Country>(countries);
         RaisePropertyChanged("Countries");
         }

      /// <summary>
      /// Builds one split point from the attributes of the current element: name, lat, long, oldlat
      /// and oldlong. A missing attribute leaves an empty name or a default-constructed coordinate.
      /// Coordinates are parsed as doubles under the thread's current culture and cast to the
      /// minute types; text that double.Parse rejects throws out to the catch in ReadDataBaseFile.
      /// SplitPoint receives longitude before latitude.
      /// </summary>
      private SplitPoint ExtractSplitInfo(XmlTextReader reader, SplitType splitType)
      {
          string name = String.Empty;
          LatitudeMinutes latitudeMinutes = new LatitudeMinutes();
          LatitudeMinutes oldLatitudeMinutes = new LatitudeMinutes();
          LongitudeMinutes longitude = new LongitudeMinutes();
          LongitudeMinutes oldLongitude = new LongitudeMinutes();
          if (reader.MoveToAttribute("name"))
          {
              name = reader.Value;
          }
          if (reader.MoveToAttribute("lat"))
          {
              latitudeMinutes = (LatitudeMinutes)double.Parse(reader.Value);
          }
          if (reader.MoveToAttribute("long"))
          {
              longitude = (LongitudeMinutes)double.Parse(reader.Value);
          }
          if (reader.MoveToAttribute("oldlat"))
          {
              oldLatitudeMinutes = (LatitudeMinutes)double.Parse(reader.Value);
          }
          if (reader.MoveToAttribute("oldlong"))
          {
              oldLongitude = (LongitudeMinutes)double.Parse(reader.Value);
          }
          return new SplitPoint(splitType, name, longitude, latitudeMinutes, oldLongitude, oldLatitudeMinutes);
      }

      #endregion
      }
   }
