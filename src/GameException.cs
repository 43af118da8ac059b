/*
 * An exception type that carries only a message text.
 */
using System;

public class GameException : Exception
{
    public GameException(string message)
        : base(message)
    {
    }
}
