// Stand-in for the Multiplayer API: only what this program calls, never in a multiplayer session.
using System;

namespace Multiplayer.API
{
    [AttributeUsage(AttributeTargets.Method)]
    public partial class SyncMethodAttribute : Attribute { }
}
