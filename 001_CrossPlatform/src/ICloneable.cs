/*
 * Contract for objects that can make shallow and deep copies.
 */
using CrossPlatform.UI;
using CrossPlatform.ViewModel;
using System;

namespace CrossPlatform
{
    public interface ICloneable
    {
        object ShallowCopy();

        object DeepCopy();
    }
}
