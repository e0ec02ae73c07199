/*
 * Exception type carrying only a message, passed straight to the base Exception constructor.
 */
using System;

namespace ContextMenu.Main
{
    public class ModelException : Exception
    {
        public ModelException(string message): base(message)
        { }
    }
}
