/*
 * Event arguments holding an untyped sender object and Pointer value.
 */
using System;
namespace DrabeTia.Glue
{
    public class MouseMoveHandlerArgs : EventArgs
    {
        public Object sender { get; set; }
        public Object Pointer { get; set; }
    }
}
