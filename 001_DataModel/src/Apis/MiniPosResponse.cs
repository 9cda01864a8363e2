/*
 * Generic wrapper that carries one payload in Data, and Create sets it in a single expression.
 */
namespace DataModel.Apis
{
    public class MiniPosResponse<TData>
    {
        public TData Data { get; set; }


        public static MiniPosResponse<TData> Create(TData data) =>
            new MiniPosResponse<TData>() { Data = data };


    }
}
