using System;

namespace DalreRio.Ood.Kernel
{
    /// <summary>
    /// Base of every sync entity. Marked serializable so the [Serializable] entities survive
    /// binary serialisation.
    /// </summary>
    [Serializable]
    public abstract class Entity
    {
    }
}
