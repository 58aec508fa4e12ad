// Stand-in for Boo.Lang's List<T> (the Boo runtime that old Unity versions shipped; not served
// here): the generic list the game's scripts use under that name.
using System.Collections.Generic;

namespace Boo.Lang
{
    public class List<T> : System.Collections.Generic.List<T>
    {
        public List() { }
        public List(int capacity) : base(capacity) { }
        public List(IEnumerable<T> collection) : base(collection) { }
    }
}
