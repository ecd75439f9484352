/*
 * A disposable event that accepts named properties while it is open.
 */
using System;

namespace Veldalin.Ditto.Services
{
    public interface ITimedEvent : IDisposable
    {
        void AddProperty(string name, object value);
    }
}
