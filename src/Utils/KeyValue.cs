/*
 * Holds a single settable value of any type, given at construction.
 */
namespace PeltaVio.Utils
{
    /// <summary>
    /// 单个取值（如多音字的一个拼音）
    /// </summary>
    public class KeyValue<T>
    {
        public T Value { get; set; }

        public KeyValue(T value)
        {
            Value = value;
        }
    }
}
