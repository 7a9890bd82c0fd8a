/*
 * Carries the input kind and an optional starting value, which FtuState hands to InputRequested
 * subscribers when it asks for input.
 */
namespace Raldalia.Core.Domain.Ftu.Model
{
    public class FtuInputRequestArgs
    {
        public FtuInputRequestArgs(FtuInputType inputType, object initialValue = null)
        {
            InputType = inputType;
            InitialValue = initialValue;
        }

        public FtuInputType InputType { get; set; }

        public object InitialValue { get; set; }
    }
}
