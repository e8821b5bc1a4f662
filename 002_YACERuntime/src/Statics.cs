/*
 * Process-wide table mapping native system handles to their ICallback objects.
 */
using System.Collections;

namespace YACERuntime
{
    internal class Statics
    {
        public static Hashtable callbacks = new Hashtable();
    }
}
