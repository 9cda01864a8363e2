/*
 * Extends the payload wrapper with a status object, so one response carries both the data and a
 * code with its error details.
 */
namespace DataModel.Apis
{
    public class MiniPosResponseWithIssue<TData, TIssueData> : MiniPosResponse<TData>
    {

        public MiniPosResponseStatus<TIssueData> Status { get; set; }
        public static MiniPosResponseWithIssue<TData, TIssueData> Create(TData data, MiniPosResponseStatus<TIssueData> status) =>
                new MiniPosResponseWithIssue<TData, TIssueData>() { Data = data, Status = status };
    }
}
