/*
 * Holds a country's name and circuits; the constructor copies the passed list into an
 * ObservableCollection, so later changes to the caller's list leave Circuits untouched.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Racelogic.DataSource;

namespace ZenveTec
    {
    public class Country
        {

        #region Publics

        public string Name { get; private set; }

        public ObservableCollection<Circuit> Circuits { get; private set; }

        #endregion

        #region Constructors

        internal Country(string name, IList<Circuit> circuits)
            {
            Name     = name;
            var list = new List<Circuit>(circuits);

            Circuits = new ObservableCollection<Circuit>(list);
            }

        #endregion

        }
    }
