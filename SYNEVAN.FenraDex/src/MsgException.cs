/*
 * Exception whose only data is the message passed to Exception.
 */
using System;

namespace SYNEVAN.FenraDex
{
    public class MsgException : Exception
    {
        public MsgException(string msg) : base(msg) { }
    }
}
