/*
 * Chooses the object that reads a body, based on its header.
 */
using System;

namespace FenlaTra.Net
{
    /// <summary>
    /// 按指令头创建读取内容的对象；返回null时按普通对象读取。
    /// </summary>
    public interface INetBodyCreator
    {
        INetSerializable CreateReader(NetHeader header);
    }
}
