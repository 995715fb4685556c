// Stand-in for the framework's Welririx.Core.Result: the outcome of every applet and business call.
namespace Welririx.Core
{
    public enum ResultSeverity
    {
        Success = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        Critical = 4,
        Severe = Critical,
        SEV_ERROR = Error,
    }

    /// <summary>
    /// A success, a no-data-found success, or a failure with a code and message. Adding two results
    /// keeps the first failure; a no-data-found flag carries over.
    /// </summary>
    public class Result
    {
        public Result()
        {
            Severity = ResultSeverity.Success;
            Message = "";
        }

        public Result(object p_Source, long p_Code, ResultSeverity p_Severity, string p_Message)
        {
            Source = p_Source;
            Code = p_Code;
            Severity = p_Severity;
            Message = p_Message ?? "";
        }

        public Result(object p_Source, long p_Code, ResultSeverity p_Severity, string p_Message, System.Exception p_Exception)
            : this(p_Source, p_Code, p_Severity, p_Message + (p_Exception == null ? "" : ": " + p_Exception.Message))
        {
        }

        public object Source { get; private set; }
        public long Code { get; private set; }
        public ResultSeverity Severity { get; private set; }
        public string Message { get; private set; }
        public bool IsNoDataFound { get; private set; }

        public bool IsSuccess
        {
            get { return Severity < ResultSeverity.Error; }
        }

        public static Result Success
        {
            get { return new Result(); }
        }

        public static Result NoDataFound
        {
            get { return new Result { IsNoDataFound = true }; }
        }

        public static Result operator +(Result p_First, Result p_Second)
        {
            if (p_First == null) return p_Second ?? Success;
            if (p_Second == null || !p_First.IsSuccess) return p_First;
            if (!p_Second.IsSuccess) return p_Second;
            Result l_Sum = new Result(p_First.Source, p_First.Code, p_First.Severity, p_First.Message);
            l_Sum.IsNoDataFound = p_First.IsNoDataFound || p_Second.IsNoDataFound;
            return l_Sum;
        }

        public override string ToString()
        {
            return IsSuccess ? (IsNoDataFound ? "NoDataFound" : "Success") : Severity + " " + Code + ": " + Message;
        }
    }
}
