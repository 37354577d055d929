using System;

namespace Zennetia.Tpp
{
    /// <summary>
    /// Called by the engine as a long operation goes on: the step reached of the total. The
    /// engine hands back the state pointer it was given.
    /// </summary>
    public delegate void TppProgressReporter(IntPtr progressState, Int32 step, Int32 totalSteps);
}
