/*
 * Parameterless exception types; InsolationInPoint keeps picking after a ContinueException.
 */
using System;

class FreeLicException : Exception
{
    public FreeLicException() : base() { }
}
class ContinueException : Exception
{
    public ContinueException() : base() { }
}
