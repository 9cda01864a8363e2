/*
 * One method yields a new Guid; Generator builds row keys with it.
 */
using System;

namespace MiniPOS.Helpers
{
    public interface IGuidGenerator
    {
        Guid Create();
    }
}
