using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// This object represents a collection of entities from AutoCAD in a selection
    /// </summary>
    public class DwgSelectionSet : IDisposable
    {
        /// <summary>
        /// Holds the caller's list itself, not a copy, so changes made through it are seen by the
        /// owner of the list.
        /// </summary>
        public List<Entity> SelectionSet
        {
            get { return _selectionSet; }
        }
        List<Entity> _selectionSet = null;

        public string Name
        {
            get { return _name; }
        }
        string _name = null;

        public Database Database
        {
            get { return _db; }
        }
        Database _db = null;

        /// <summary>
        /// Represents a collection of entities from AutoCAD
        /// </summary>
        /// <param name="db">Dwg database from which the entities were selected</param>
        /// <param name="name">Name of selection</param>
        /// <param name="selectionSet">The list of entities in the selection</param>
        public DwgSelectionSet(Database db, string name, List<Entity> selectionSet)
            : base()
        {
            _db = db;
            _name = name;
            _selectionSet = selectionSet;
        }
        #region IDisposable Members

        /// <summary>
        /// Clearing empties the list the caller passed in as well, because it is the same list; it
        /// throws if a null list was given.
        /// </summary>
        public void Dispose()
        {
            // put here any managed resources that need to be disposed.
            _selectionSet.Clear();
        }

        #endregion
    }
}
