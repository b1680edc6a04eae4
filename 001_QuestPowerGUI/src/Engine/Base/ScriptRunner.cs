/*
 * Declares ActionInvoker, a delegate type that takes no arguments and returns nothing.
 */
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.Engine.Base
{
    public delegate void ActionInvoker();
}
