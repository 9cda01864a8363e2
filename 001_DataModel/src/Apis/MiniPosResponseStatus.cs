/*
 * Status carrier that pairs an integer code with optional error data of any type.
 */
namespace DataModel.Apis
{
    public class MiniPosResponseStatus<TIssueData>
    {
        public int Code { get; set; }

        public TIssueData ErrorData { get; set; }



        /// <summary>
        /// If issueData is omitted, ErrorData keeps its default, which is null for reference types.
        /// </summary>
        public static MiniPosResponseStatus<TIssueData> Create(int code, TIssueData issueData = default(TIssueData)) =>
           new MiniPosResponseStatus<TIssueData>() { Code = code, ErrorData = issueData };


    }
}
