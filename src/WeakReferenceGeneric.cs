/*
 * Typed WeakReference whose Target casts the stored object to T, giving null once a reference-type
 * target is collected.
 */
using System;

public class WeakReferenceGeneric<T> : WeakReference
{

    public WeakReferenceGeneric(T target) : base(target)
    {
    }

    public WeakReferenceGeneric(T target, bool trackResurrection) :
        base(target, trackResurrection)
    {
    }

    public new virtual T Target
    {
        get { return (T)base.Target; }
        set { base.Target = value; }
    }
}
