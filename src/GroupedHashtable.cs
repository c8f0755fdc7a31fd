using System;
using System.Collections;

namespace Velletec.Library.Grid {
	/// <summary>
	/// Internal feature of program. Do not use!
	/// </summary>
	internal class GroupedHashtable {

        /// <summary>
        /// Internal collection of groups.
        /// </summary>
        private Hashtable _groups = new Hashtable();

        /// <summary>
        /// Return object at specified position - in groupName group and specified position.
        /// </summary>
        /// <param name="groupName">Name of group</param>
        /// <param name="index">Position</param>
        /// <returns>Object at specified position</returns>
        public object this[string groupName, int index] {
            // Hashtable returns null for an unknown key, so a missing group throws
            // NullReferenceException here. An index outside the group throws
            // ArgumentOutOfRangeException.
            get { return ((ArrayList)_groups[groupName])[index]; }
        }

        /// <summary>
        /// Return group.
        /// </summary>
        public ArrayList this[string groupName] {
            // Returns null for an unknown group name instead of throwing.
            get { return (ArrayList)_groups[groupName]; }
        }

        /// <summary>
        /// Returns number of groups.
        /// </summary>
        public int GroupCount {
            get { return _groups.Count; }
        }

        /// <summary>
        /// Add group (if not exist).
        /// </summary>
        /// <param name="groupName">Name of group</param>
        public void AddGroup(string groupName) {
            // Adding an existing group does nothing and keeps its items.
            if(!_groups.ContainsKey(groupName)) {
                _groups.Add(groupName, new ArrayList());
            }
        }

        /// <summary>
        /// Add object to end of group.
        /// </summary>
        /// <param name="groupName">Name of group</param>
        /// <param name="item">item to add</param>
        public void AddItem(string groupName, object item) {
            // Creates the group on demand, so callers need not call AddGroup first.
            if(!_groups.ContainsKey(groupName)) {
                _groups.Add(groupName, new ArrayList());
            }

            ((ArrayList)_groups[groupName]).Add(item);
        }

        /// <summary>
        /// Remove item from group at specified position.
        /// </summary>
        /// <param name="groupName">Name of group</param>
        /// <param name="index">Position</param>
        public void RemoveAt(string groupName, int index) {
            ((ArrayList)_groups[groupName]).RemoveAt(index);
        }

        /// <summary>
        /// Remove all items, and groups.
        /// </summary>
        public void Clear() {
            _groups.Clear();
        }
    }
}
