/*
 * Delegate type for handlers that take a sender and plain EventArgs.
 */
using System;

namespace Agent.DL
{
    public delegate void UpdateEventHandler(object sender, EventArgs e);
}
