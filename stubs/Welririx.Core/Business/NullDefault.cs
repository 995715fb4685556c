// Stand-in for the framework's Welririx.Core.Business.NullDefault: the values that mean "not set".
namespace Welririx.Core.Business
{
    using System;

    public static class NullDefault
    {
        public const string StringDefault = "";
        public const int IntDefault = 0;
        public const double DoubleDefault = 0;
        public const decimal DecimalDefault = 0;
        public const bool BoolDefault = false;
        public static readonly DateTime DateTimeDefault = DateTime.MinValue;
    }
}
