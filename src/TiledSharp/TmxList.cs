using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

namespace TiledSharp
{
    /// <summary>
    /// Keyed collection of map elements by name, where a repeated name is stored under a suffixed
    /// key so that duplicates can coexist.
    /// </summary>
    public class TmxList<T> : KeyedCollection<string, T> where T : ITmxElement
    {
        private Dictionary<string, int> nameCount = new Dictionary<string, int>();

        // List of names can have duplicates, so will need to check if it already exists and increment a counter and extend the string to have a unique ID
        public void Add(T t)
        {
            string name = t.name;

            if (!FCoreUtil.Valid(name))
            {
                name = "Unnamed";
            }

            // The count for a name is raised before base.Add, because GetKeyForItem reads it to
            // build the suffix for the new item.
            if (nameCount.ContainsKey(name))
            {
                nameCount[name]++;
            }
            else
            {
                nameCount.Add(name, 0);
            }

            base.Add(t);
        }

        protected override string GetKeyForItem(T item)
        {
            string name = item.name;

            // Names that FCoreUtil.Valid rejects all share the key "Unnamed" and take suffixes
            // like any other duplicate.
            if (!FCoreUtil.Valid(name))
            {
                name = "Unnamed";
            }

            int count = 0;

            if (nameCount.ContainsKey(name))
            {
                count = nameCount[name];
            }

            int covered = 0;

            while (Contains(name))
            {
                // Suffixes accumulate. If "Wall" is taken and its count is 1, the loop tries
                // "Wall1", then "Wall1_1", then "Wall1_1__1".
                name += string.Concat(Enumerable.Repeat(@"_", covered)) + count.ToString();
                covered += 1;
            }

            return name;
        }
    }
}
