/*
 * Looks a key up in a dictionary and returns the stored value, or the type's default (null for
 * references, zero for numbers) when the key is absent.
 */
using System.Collections.Generic;

namespace cn.dalrerio.peltalin.checkout.util
{
internal static class HashMapGetHelperClass
{
    internal static TValue GetValueOrNull<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key)
    {
        TValue ret = default(TValue);
        if (dictionary.ContainsKey(key))
            ret = dictionary[key];

        return ret;
    }
}

}
