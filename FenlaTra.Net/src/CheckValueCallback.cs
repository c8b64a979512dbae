using System;

namespace FenlaTra.Net
{
    /// <summary>
    /// 返回true时选中该值。
    /// </summary>
    public delegate bool CheckValueCallback<T>(T value, object state);
}
