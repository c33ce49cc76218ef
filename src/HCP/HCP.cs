/*
 * Declares delegates for listener start and stop events and for formatting array entries.
 */
using UnityEngine;

namespace HCP
{
    public delegate void ListenerStoppedEventHandler();
    public delegate void ListenerStartedEventHandler();
    public delegate object ArrayEntryFormatter(object item);
}
