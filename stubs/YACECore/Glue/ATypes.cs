// Stand-in for the obfuscated internal types (namespace a) of the native YACE core: empty structs, used only as pointer targets by the decompiled glue.
namespace a
{
    internal struct ac { }
    internal struct ad { }
    internal struct ae { }
    internal struct ag { }
    internal struct ak { }
    internal struct aq { }
    internal struct ar { }
    internal struct ay { }
    internal struct ds { }
    internal struct kz { }
    internal struct r { }
    internal struct ry { }
    internal struct rz { }
}
