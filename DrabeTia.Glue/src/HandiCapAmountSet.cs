/*
 * A record pairing whether amount switching is supported with whether amounts are displayed. Being
 * a record, two instances with equal flags compare equal.
 */
namespace DrabeTia.Glue
{
  public record HandiCapAmountSet
    {
        private bool _supportChangeAmount = false;
        public bool SupportChangeAmount
        {
            set
            {
                _supportChangeAmount = value;
            }
            get
            {
                return _supportChangeAmount;
            }
        }

        private bool _isDisplayAmount = false;
        public bool IsDisplayAmount
        {
            set
            {
                _isDisplayAmount = value;
            }
            get
            {
                // Display is reported only while support is on. Setting IsDisplayAmount to true
                // while SupportChangeAmount is false still reads back false, and turning support
                // on later makes the stored true visible.
                return _isDisplayAmount && SupportChangeAmount;
            }
        }
    }
}
