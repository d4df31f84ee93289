namespace PeltaVio.Api
{
    /// <summary>
    /// 请求回调
    /// </summary>
    public interface ICallback
    {
    }
}
