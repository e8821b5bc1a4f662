internal unsafe partial class Module1
{
    internal static void DeleteHeld(std.ia* s)
    {
        delete(*(void**)s);
    }

    internal static void DeleteHeld(std.li* s)
    {
        delete(*(void**)s);
    }

    internal static std.lj* InitEmpty(std.lj* s)
    {
        return s;
    }

    internal static void DeleteHeld(std.ha* s)
    {
        delete(*(void**)s);
    }

    internal static std.fn* InitEmpty(std.fn* s)
    {
        return s;
    }

    internal static void DestroyContainer(std.eu* s)
    {
        Tidy(s);
    }

    internal static std.lk* InitEmpty(std.lk* s)
    {
        return s;
    }

    internal static void DeleteHeld(std.gs* s)
    {
        delete(*(void**)s);
    }

    /// <summary>
    /// Copies the first pointer-sized field of s into result. It then returns result so the caller
    /// can use the iterator in place; s is not modified.
    /// </summary>
    internal static std.ll* HeadIterator(std.ex* s, std.ll* result)
    {
        *(long*)result = *(long*)s;
        return result;
    }

    internal static void DestroyContainer(std.ex* s)
    {
        Tidy(s);
    }

    internal static std.lm* InitEmpty(std.lm* s)
    {
        return s;
    }

    internal static void DeleteHeld(std.ln* s)
    {
        delete(*(void**)s);
    }

    /// <summary>
    /// FindNode does the search, and its node pointer becomes the only field written into result. A
    /// key that is not present therefore yields whatever FindNode returns for a miss; no separate
    /// found flag is produced.
    /// </summary>
    internal static std.le* MapFind(std.ld* s, std.le* result, std.eo* _Keyval)
    {
        *(void**)result = FindNode(s, _Keyval);
        return result;
    }

    /// <summary>
    /// The s argument is ignored. Ordering comes wholly from StringLess on the two keys, so any
    /// change to how keys sort belongs there, not here.
    /// </summary>
    internal static bool KeyLess(std.lo* s, std.eo* _Left, std.eo* _Right)
    {
        return StringLess(_Left, _Right);
    }

    /// <summary>
    /// Nothing is written into result, so the produced object carries no state over from s. The
    /// caller's storage is handed back exactly as it arrived.
    /// </summary>
    internal static std.lo* CopyEmpty(std.lh* s, std.lo* result)
    {
        return result;
    }

    internal static std.lp* InitEmpty(std.lp* s)
    {
        return s;
    }

    internal static void DeleteHeld(std.lr* s)
    {
        delete(*(void**)s);
    }

    /// <summary>
    /// Only the node pointer is stored in the iterator. _Plist is accepted but never recorded, so
    /// the iterator cannot later tell which container it came from.
    /// </summary>
    internal static std.le* IteratorInit(std.le* s, std.lq* _Pnode, std.ls* _Plist)
    {
        *(std.lq**)s = _Pnode;
        return s;
    }

    /// <summary>
    /// The value is reached 32 bytes past the start of the node the iterator holds; a node at
    /// 0x1000 yields 0x1020. Reading it stays inside the 72 bytes per std.lq node that
    /// AllocateNodes reserves further down.
    /// </summary>
    internal static std.lf* IteratorDereference(std.le* s)
    {
        return (std.lf*)(*(byte**)s + 32);
    }

    /// <summary>
    /// Two iterators compare equal exactly when their first fields hold the same node address. No
    /// container identity takes part in the comparison.
    /// </summary>
    internal static bool IteratorEqual(std.la* s, std.la* _Right)
    {
        return *(long*)s == *(long*)_Right;
    }

    internal static std.lq* IteratorNode(std.lt* s)
    {
        return *(std.lq**)s;
    }

    /// <summary>
    /// Returns _Val unchanged. Every other one-argument pass-through in this class, such as gli,
    /// gll, gln, glu and gqp, works the same way.
    /// </summary>
    internal static std.lf* gin(std.lf* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Releases one node with a plain delete; s is not consulted. The node's stored value is not
    /// touched, so any cleanup of that value has to happen before this call.
    /// </summary>
    internal static void FreeNode(std.ha* s, std.fk* _Pnode)
    {
        delete(_Pnode);
    }

    internal static void FreeNode(std.gs* s, std.ft* _Pnode)
    {
        delete(_Pnode);
    }

    internal static void FreeNode(std.ln* s, std.fw* _Pnode)
    {
        delete(_Pnode);
    }

    internal static std.lv* CopyEmpty(std.ln* s, std.lv* result)
    {
        return result;
    }

    /// <summary>
    /// _Count is ignored; whatever count was given to AllocateNodes, the whole block goes back in
    /// one delete. The pointer passed here must therefore be the one AllocateNodes returned, not an
    /// element inside it.
    /// </summary>
    internal static void Deallocate(std.lv* s, std.fw* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// The key is treated as starting at offset 0 of the stored value. The value pointer is simply
    /// reinterpreted as the key pointer; KeyFromValue below does the same without the container
    /// argument.
    /// </summary>
    internal static std.eo* MapKeyOf(std.ld* s, std.lf* _Val)
    {
        return (std.eo*)_Val;
    }

    internal static void FreeNode(std.lr* s, std.lq* _Pnode)
    {
        delete(_Pnode);
    }

    internal static std.la* IteratorInit(std.la* s, std.lq* _Pnode, std.ls* _Plist)
    {
        *(std.lq**)s = _Pnode;
        return s;
    }

    internal static std.lf* IteratorDereference(std.la* s)
    {
        return (std.lf*)(*(byte**)s + 32);
    }

    internal static std.ll* IteratorInit(std.ll* s, std.fw* _Pnode, std.fv* _Plist)
    {
        *(std.fw**)s = _Pnode;
        return s;
    }

    /// <summary>
    /// The node comes from BuyNode with both extra arguments zero. The std.ln overload below
    /// differs only in the container and node types.
    /// </summary>
    internal static std.ft* BuyHeadNode(std.gs* s)
    {
        return BuyNode(s, 0L, 0L);
    }

    internal static std.fw* BuyHeadNode(std.ln* s)
    {
        return BuyNode(s, 0L, 0L);
    }

    internal static std.lv* InitEmpty(std.lv* s)
    {
        return s;
    }

    internal static void Deallocate(std.lw* s, std.fw* _Ptr, ulong count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Reads s's first field as a pointer to a link slot and returns it. By NodeFirstLink, that
    /// slot is the first link at offset 0 of the node s points to; MapRootRef and MapRightmostRef
    /// address the slots at offsets 8 and 16 of that same node.
    /// </summary>
    internal static std.lq** MapLeftmostRef(std.ld* s)
    {
        return *(std.lq***)s;
    }

    internal static std.lq** MapRootRef(std.ld* s)
    {
        return (std.lq**)(*(byte**)s + 8);
    }

    internal static std.lx* CopyEmpty(std.lr* s, std.lx* result)
    {
        return result;
    }

    internal static void Deallocate(std.lx* s, std.lq* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static std.lq** NodeFirstLink(std.lq* _Pnode)
    {
        return (std.lq**)_Pnode;
    }

    internal static std.lt* IteratorInit(std.lt* s, std.lq* _Pnode, std.ls* _Plist)
    {
        *(std.lq**)s = _Pnode;
        return s;
    }

    internal static std.lw* InitEmpty(std.lw* s)
    {
        return s;
    }

    internal static std.lq** MapRightmostRef(std.ld* s)
    {
        return (std.lq**)(*(byte**)s + 16);
    }

    internal static std.lx* InitEmpty(std.lx* s)
    {
        return s;
    }

    internal static void Deallocate(std.ly* s, std.lq* _Ptr, ulong count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Runs gks on the same object viewed as std.lt*, then returns s so the call can be chained.
    /// gnn and gno below have the same shape but call gnp.
    /// </summary>
    internal static std.la* gjx(std.la* s)
    {
        gks((std.lt*)s);
        return s;
    }

    internal static std.fw* AllocateNodes(std.lv* s, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (_Count <= 230584300921369395UL)
            {
                memory = @new(_Count * 80UL);
            }
            if (memory == null)
            {
                ThrowBadAlloc();
                // Reached only if ThrowBadAlloc returns normally; the caller then receives null.
                return null;
            }
        }
        return (std.fw*)memory;
    }

    internal static std.ly* InitEmpty(std.ly* s)
    {
        return s;
    }

    /// <summary>
    /// Identical to the std.lv overload above, with the same 80-byte element size and the same cap.
    /// </summary>
    internal static std.fw* AllocateNodes(std.lw* s, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (_Count <= 230584300921369395UL)
            {
                memory = @new(_Count * 80UL);
            }
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.fw*)memory;
    }

    /// <summary>
    /// The same scheme at 72 bytes per element. Here 256204778801521550 × 72 =
    /// 18446744073709551600, so this cap again keeps the product within 64 bits; the std.ld, std.lx
    /// and std.ly MaxSize overloads report this figure.
    /// </summary>
    internal static std.lq* AllocateNodes(std.lx* s, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (_Count <= 256204778801521550UL)
            {
                memory = @new(_Count * 72UL);
            }
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.lq*)memory;
    }

    internal static std.lq* AllocateNodes(std.ly* s, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (_Count <= 256204778801521550UL)
            {
                memory = @new(_Count * 72UL);
            }
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.lq*)memory;
    }

    internal static KeyboardManager.KeyMapItem* gli(KeyboardManager.KeyMapItem* _Arg)
    {
        return _Arg;
    }

    internal static std.ke* InitEmpty(std.ke* s, std.kt* other)
    {
        return s;
    }

    internal static std.jy* gll(std.jy* _Arg)
    {
        return _Arg;
    }

    internal static std.fw** gln(std.fw** _Val)
    {
        return _Val;
    }

    /// <summary>
    /// A stored node pointer needs no teardown, so destroying the slot does nothing. The node it
    /// points to is not freed here; FreeNode does that.
    /// </summary>
    internal static void DestroyNodeRef(std.lv* s, std.fw** _Ptr)
    {
    }

    internal static KeyboardManager.KeyMapItem* glp(KeyboardManager.KeyMapItem* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Exchanges the two values through a temporary. Passing the same address for both leaves it
    /// unchanged; the ulong, int and gnc variants behave the same way.
    /// </summary>
    internal static void Swap(std.km** _Left, std.km** _Right)
    {
        std.km* _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
    }

    internal static void Swap(ulong* _Left, ulong* _Right)
    {
        ulong _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
    }

    internal static std.lf* glu(std.lf* _Val)
    {
        return _Val;
    }

    internal static std.eo* KeyFromValue(std.lf* _Val)
    {
        return (std.eo*)_Val;
    }

    internal static std.lq** glw(std.lq** _Val)
    {
        return _Val;
    }

    internal static void DestroyNodeRef(std.lx* s, std.lq** _Ptr)
    {
    }

    /// <summary>
    /// Cleans the value by running TidyString on its leading field viewed as std.eo*, the position
    /// MapKeyOf treats as the key. The value's own memory is not released here.
    /// </summary>
    internal static void DestroyValue(std.lx* s, std.lf* _Ptr)
    {
        TidyString((std.eo*)_Ptr, true, 0UL);
    }

    /// <summary>
    /// Copies the pointer at source into the slot at _Ptr; a null _Ptr skips the write but still
    /// counts as success. The flag is set only after the guarded step, so the finally block calls
    /// the two-argument delete on _Ptr only when that step threw. On a normal return nothing is
    /// freed and the slot stays with the caller.
    /// </summary>
    internal static void ConstructNodeRef(std.lv* s, std.fw** _Ptr, std.fw** source)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *source;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static void ConstructNodeRef(std.lx* s, std.lq** _Ptr, std.lq** source)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *source;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    /// <summary>
    /// The hint is ignored. Sizing, the null result for zero and the overflow cap are identical to
    /// the overloads bound to an allocator object.
    /// </summary>
    internal static std.fw* AllocateNodes(ulong _Count, std.fw* hint)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (_Count <= 230584300921369395UL)
            {
                memory = @new(_Count * 80UL);
            }
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.fw*)memory;
    }

    internal static std.lq* AllocateNodes(ulong _Count, std.lq* hint)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (_Count <= 256204778801521550UL)
            {
                memory = @new(_Count * 72UL);
            }
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.lq*)memory;
    }

    /// <summary>
    /// Returns the node pointer held in the first field of s, without taking ownership of it.
    /// </summary>
    internal static std.fw* GetPointer(std.hd* s)
    {
        return *(std.fw**)s;
    }

    /// <summary>
    /// Reports the same element limit that the 80-byte AllocateNodes overloads enforce. A size
    /// check against this value therefore agrees with what allocation will accept.
    /// </summary>
    internal static ulong MaxSize(std.ex* s)
    {
        return 230584300921369395UL;
    }

    internal static ulong MaxSize(std.lv* s)
    {
        return 230584300921369395UL;
    }

    internal static ulong TraitsMaxSize(std.lw* _Al)
    {
        return 230584300921369395UL;
    }

    internal static ulong MaxSize(std.lw* s)
    {
        return 230584300921369395UL;
    }

    internal static a.ag* gmj(a.ag* _Arg)
    {
        return _Arg;
    }

    internal static std.lc* gmk(std.lc* _Arg)
    {
        return _Arg;
    }

    internal static a.aq* gmn(a.aq* _Arg)
    {
        return _Arg;
    }

    internal static a.kz* gmo(a.kz* _Arg)
    {
        return _Arg;
    }

    internal static a.ad* gmp(a.ad* _Arg)
    {
        return _Arg;
    }

    internal static a.r* gmq(a.r* _Arg)
    {
        return _Arg;
    }

    internal static a.ds* gmr(a.ds* _Arg)
    {
        return _Arg;
    }

    internal static a.ae* gms(a.ae* _Arg)
    {
        return _Arg;
    }

    internal static a.ac* gmt(a.ac* _Arg)
    {
        return _Arg;
    }

    internal static a.ar* gmu(a.ar* _Arg)
    {
        return _Arg;
    }

    internal static a.ak* gmv(a.ak* _Arg)
    {
        return _Arg;
    }

    internal static sbyte* gmw(sbyte* _Arg)
    {
        return _Arg;
    }

    internal static a.ay* gmx(a.ay* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Does nothing, like the DestroyNodeRef overloads: a pointer slot has nothing to tear down.
    /// </summary>
    internal static void TraitsDestroyNodeRef(std.lw* _Al, std.fw** _Ptr)
    {
    }

    internal static void gnc(std.km** _Left, std.km** _Right)
    {
        std.km* _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
    }

    internal static ulong* gnd(ulong* _Arg)
    {
        return _Arg;
    }

    internal static void TraitsDestroyNodeRef(std.ly* _Al, std.lq** _Ptr)
    {
    }

    /// <summary>
    /// Performs the same TidyString cleanup as DestroyValue, reached through the traits-style entry
    /// point.
    /// </summary>
    internal static void TraitsDestroyValue(std.ly* _Al, std.lf* _Ptr)
    {
        TidyString((std.eo*)_Ptr, true, 0UL);
    }

    internal static std.fw** gng(std.fw** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Follows the ConstructNodeRef pattern exactly. The pointer is copied if _Ptr is non-null, and
    /// _Ptr is passed to delete only if the copy throws.
    /// </summary>
    internal static void TraitsConstructNodeRef(std.lw* _Al, std.fw** _Ptr, std.fw** source)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *source;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static std.lq** gni(std.lq** _Arg)
    {
        return _Arg;
    }

    internal static void TraitsConstructNodeRef(std.ly* _Al, std.lq** _Ptr, std.lq** source)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *source;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static void FreeNode(std.li* s, std.lq* _Pnode)
    {
        delete(_Pnode);
    }

    internal static std.le* gnn(std.le* s)
    {
        gnp((std.lt*)s);
        return s;
    }

    internal static std.la* gno(std.la* s)
    {
        gnp((std.lt*)s);
        return s;
    }

    /// <summary>
    /// ConstructPair fills the storage at _Ptr from source. The flag and finally block release _Ptr
    /// only if ConstructPair throws; a null _Ptr skips construction and is still treated as
    /// success.
    /// </summary>
    internal static void ConstructValue(std.lx* s, std.lf* _Ptr, std.lc* source)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                ConstructPair(_Ptr, source);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static std.lf* gnr(std.lf* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// ConstructKeyMapItem fills _Ptr from source under the same guard. Storage is given back only
    /// when that call throws, and a null _Ptr does nothing.
    /// </summary>
    internal static void ConstructValue(std.lv* s, KeyboardManager.KeyMapItem* _Ptr, KeyboardManager.KeyMapItem* source)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                ConstructKeyMapItem(_Ptr, source);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static void DestroyNodeRef(std.lw* s, std.fw** _Ptr)
    {
    }

    internal static std.km** gnz(std.km** _Arg)
    {
        return _Arg;
    }

    internal static void DestroyNodeRef(std.ly* s, std.lq** _Ptr)
    {
    }

    internal static void DestroyValue(std.ly* s, std.lf* _Ptr)
    {
        TidyString((std.eo*)_Ptr, true, 0UL);
    }

    internal static void ConstructNodeRef(std.lw* s, std.fw** _Ptr, std.fw** source)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *source;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static void ConstructNodeRef(std.ly* s, std.lq** _Ptr, std.lq** source)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *source;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    /// <summary>
    /// The value is always cleaned via TidyString; bit 0 of flags additionally frees its memory.
    /// Flags 1 tidies and deletes, while flags 0 or 2 only tidies. s is returned in every case, so
    /// after a delete the result must not be dereferenced.
    /// </summary>
    internal static void* DeletePair(std.lf* s, uint flags)
    {
        TidyString((std.eo*)s, true, 0UL);
        if ((flags & 1U) != 0U)
        {
            delete(s);
        }
        return s;
    }

    /// <summary>
    /// Same cleanup as DeletePair with bit 0 clear: the value is tidied but its storage is kept.
    /// </summary>
    internal static void DestroyPair(std.lf* s)
    {
        TidyString((std.eo*)s, true, 0UL);
    }

    internal static ulong MaxSize(std.ld* s)
    {
        return 256204778801521550UL;
    }

    internal static ulong MaxSize(std.lx* s)
    {
        return 256204778801521550UL;
    }

    internal static ulong TraitsMaxSize(std.ly* _Al)
    {
        return 256204778801521550UL;
    }

    internal static ulong MaxSize(std.ly* s)
    {
        return 256204778801521550UL;
    }

    /// <summary>
    /// ConstructPair runs under the same guard as ConstructValue. _Ptr goes to delete only if
    /// construction throws.
    /// </summary>
    internal static void TraitsConstructValue(std.ly* _Al, std.lf* _Ptr, std.lc* source)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                ConstructPair(_Ptr, source);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    /// <summary>
    /// Returns _Node exactly as given; value is neither inspected nor stored.
    /// </summary>
    internal static std.lq* ReturnNode(std.ld* s, std.lq* _Node, std.lf* value)
    {
        return _Node;
    }

    internal static std.le* gon(std.le* _Arg)
    {
        return _Arg;
    }

    internal static std.le* goo(std.le* _Arg)
    {
        return _Arg;
    }

    internal static void TraitsConstructValue(std.lw* _Al, KeyboardManager.KeyMapItem* _Ptr, KeyboardManager.KeyMapItem* source)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                ConstructKeyMapItem(_Ptr, source);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static void ConstructValue(std.ly* s, std.lf* _Ptr, std.lc* source)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                ConstructPair(_Ptr, source);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static void ConstructValue(std.lw* s, KeyboardManager.KeyMapItem* _Ptr, KeyboardManager.KeyMapItem* source)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                ConstructKeyMapItem(_Ptr, source);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    /// <summary>
    /// Forwards to the four-argument AssignString with fixed arguments 0 and UInt64.MaxValue.
    /// Unlike CopyAssignString below, it makes no same-address check before the call.
    /// </summary>
    internal static std.eo* AssignString(std.eo* s, std.eo* _Right)
    {
        return AssignString(s, _Right, 0UL, System.UInt64.MaxValue);
    }
    /// <summary>
    /// When s and _Right are the same address the assignment is skipped; otherwise it makes the
    /// same call as AssignString above. Either way s is returned for chaining.
    /// </summary>
    internal static std.eo* CopyAssignString(std.eo* s, std.eo* _Right)
    {
        if (s != _Right)
        {
            AssignString(s, _Right, 0UL, System.UInt64.MaxValue);
        }
        return s;
    }

    /// <summary>
    /// Takes a third of s_vicPixelSize in float arithmetic at the moment of the call; 3.0 gives
    /// 1.0. Later changes to s_vicPixelSize are not reflected until this runs again.
    /// </summary>
    internal static void InitVicPixelSize13()
    {
        s_vicPixelSize13 = s_vicPixelSize / 3f;
    }

    /// <summary>
    /// Two thirds is computed in double and only then narrowed to float, so rounding to float
    /// happens once, at the end. For example, 4.5 gives 3.0; like the one-third value, this is
    /// captured only when called.
    /// </summary>
    internal static void InitVicPixelSize23()
    {
        s_vicPixelSize23 = (float)(((double)s_vicPixelSize * 2.0) / 3.0);
    }

    internal static std.mj* VectorBegin(std.mi* s, std.mj* result)
    {
        *(long*)result = *(long*)s;
        return result;
    }

    /// <summary>
    /// Elements lie 92 bytes apart, starting at the address in s's first field; position 2 resolves
    /// to that address plus 184. No range check is made, so _Pos must be below the element count.
    /// </summary>
    internal static LayerTransformGroup* VectorAt(std.mi* s, ulong _Pos)
    {
        return (LayerTransformGroup*)(*(byte**)s + (long)(_Pos * 92UL));
    }

    /// <summary>
    /// These elements need no per-item teardown, so destroying a range does nothing. The memory
    /// stays allocated until Deallocate releases it, and gpn, DestroyElement and the other empty
    /// DestroyRange overloads behave alike.
    /// </summary>
    internal static void DestroyRange(std.mi* s, LayerTransformGroup* _First, LayerTransformGroup* _Last)
    {
    }

    internal static void gpn(std.mi* s, LayerTransformGroup* A_0, LayerTransformGroup* A_1)
    {
    }

    internal static std.mk* InitEmpty(std.mk* s)
    {
        return s;
    }

    internal static std.mm* CopyEmpty(std.ml* s, std.mm* result)
    {
        return result;
    }

    internal static std.mj* IteratorInit(std.mj* s, LayerTransformGroup* _Parg, std._Container_base0* _Pvector)
    {
        *(LayerTransformGroup**)s = _Parg;
        return s;
    }

    /// <summary>
    /// Moves by whole 92-byte elements: _Off of 3 adds 276 and _Off of -1 subtracts 92. No bound is
    /// checked.
    /// </summary>
    internal static std.mj* IteratorAdvance(std.mj* s, long _Off)
    {
        *(long*)s = *(long*)s + (_Off * 92L);
        return s;
    }

    /// <summary>
    /// 200508087757712517 × 92 = 18446744073709551564, which is below 2^64. Every Allocate overload
    /// for these 92-byte elements uses the same cap.
    /// </summary>
    internal static ulong MaxSize(std.mi* s)
    {
        return 200508087757712517UL;
    }

    internal static std.mm* InitEmpty(std.mm* s)
    {
        return s;
    }

    /// <summary>
    /// The count is ignored and the whole block is freed at once. The pointer must be the one
    /// Allocate returned.
    /// </summary>
    internal static void Deallocate(std.mm* s, LayerTransformGroup* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static std.mh* IteratorInit(std.mh* s, LayerTransformGroup* _Parg, std._Container_base0* _Pvector)
    {
        *(LayerTransformGroup**)s = _Parg;
        return s;
    }

    internal static std.mh* IteratorAdvance(std.mh* s, long _Off)
    {
        *(long*)s = *(long*)s + (_Off * 92L);
        return s;
    }

    internal static void Deallocate(std.mk* s, LayerTransformGroup* _Ptr, ulong count)
    {
        delete(_Ptr);
    }

    internal static LayerTransformGroup* Allocate(std.mm* s, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (_Count <= 200508087757712517UL)
            {
                memory = @new(_Count * 92UL);
            }
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (LayerTransformGroup*)memory;
    }

    internal static ulong MaxSize(std.mm* s)
    {
        return 200508087757712517UL;
    }

    internal static LayerTransformGroup* Allocate(std.mk* s, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (_Count <= 200508087757712517UL)
            {
                memory = @new(_Count * 92UL);
            }
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (LayerTransformGroup*)memory;
    }

    internal static ulong TraitsMaxSize(std.mk* _Al)
    {
        return 200508087757712517UL;
    }

    internal static ulong MaxSize(std.mk* s)
    {
        return 200508087757712517UL;
    }

    internal static LayerTransformGroup* gqi(LayerTransformGroup* _Val)
    {
        return _Val;
    }

    internal static void DestroyRange(LayerTransformGroup* _First, LayerTransformGroup* _Last, std.mm* _Al)
    {
    }

    internal static LayerTransformGroup* Allocate(ulong _Count, LayerTransformGroup* hint)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (_Count <= 200508087757712517UL)
            {
                memory = @new(_Count * 92UL);
            }
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (LayerTransformGroup*)memory;
    }

    internal static LayerTransformGroup* gqp(LayerTransformGroup* _Arg)
    {
        return _Arg;
    }

    internal static LayerTransformGroup* gqr(LayerTransformGroup* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Returns a default tag value. Its only effect is to select the tag-taking overloads of
    /// DestroyRange and gre by type.
    /// </summary>
    internal static std._Nonscalar_ptr_iterator_tag gqt(LayerTransformGroup* A_0, LayerTransformGroup* A_1)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    internal static void DestroyRange(LayerTransformGroup* _First, LayerTransformGroup* _Last, std.mm* _Al, std._Nonscalar_ptr_iterator_tag tag)
    {
    }

    /// <summary>
    /// Builds a default tag and forwards to gre with 0. gra below makes exactly the same call, so
    /// both return whatever gre returns.
    /// </summary>
    internal static LayerTransformGroup* gqu(LayerTransformGroup* _First, LayerTransformGroup* _Last, LayerTransformGroup* _Dest, std.mm* _Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return gre(_First, _Last, _Dest, _Al, 0L, tag);
    }

    internal static LayerTransformGroup* gqx(LayerTransformGroup* _Arg)
    {
        return _Arg;
    }

    internal static void DestroyElement(std.mm* s, LayerTransformGroup* _Ptr)
    {
    }

    internal static LayerTransformGroup* gqz(LayerTransformGroup* _Src)
    {
        return _Src;
    }

    internal static LayerTransformGroup* gra(LayerTransformGroup* _First, LayerTransformGroup* _Last, LayerTransformGroup* _Dest, std.mm* _Al)
    {
        std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
        return gre(_First, _Last, _Dest, _Al, 0L, tag);
    }

    /// <summary>
    /// Writes _Src into *_Dest and returns _Dest itself, not the stored pointer.
    /// </summary>
    internal static LayerTransformGroup** StorePointer(LayerTransformGroup** _Dest, LayerTransformGroup* _Src)
    {
        *_Dest = _Src;
        return _Dest;
    }

    internal static void TraitsDestroyElement(std.mk* _Al, LayerTransformGroup* _Ptr)
    {
    }

    /// <summary>
    /// Ignores A_0 and always returns null.
    /// </summary>
    internal static LayerTransformGroup* grd(LayerTransformGroup* A_0)
    {
        return null;
    }

    internal static void DestroyElement(std.mk* s, LayerTransformGroup* _Ptr)
    {
    }

    internal static LayerTransformGroup* grh(LayerTransformGroup* _Arg)
    {
        return _Arg;
    }

    internal static int* grk(int* _Arg)
    {
        return _Arg;
    }

    internal static void Swap(int* _Left, int* _Right)
    {
        int _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
    }

    /// <summary>
    /// unHigh fills the upper 32 bits and unLow the lower 32. For example, unHigh 1 and unLow 2
    /// give 0x0000000100000002, which is 4294967298. unLow is widened with zero fill, so none of
    /// its bits reach the high half.
    /// </summary>
    internal static ulong Pack2UINT32AsUINT64(uint unHigh, uint unLow)
    {
        return (ulong)unHigh << 32 | unLow;
    }

    /// <summary>
    /// Copies the first field of s into result; the std.op overload below does the same for a
    /// different iterator type.
    /// </summary>
    internal static std.oe* ListEnd(std.od* s, std.oe* result)
    {
        *(long*)result = *(long*)s;
        return result;
    }

    /// <summary>
    /// The element is read 16 bytes into the node, after the region NodeFirstLink addresses at
    /// offset 0. With the 24 bytes per node that AllocateNodes reserves, this leaves one 8-byte
    /// slot for the VideoEncoderBuffer pointer.
    /// </summary>
    internal static VideoEncoderBuffer** IteratorDereference(std.oe* s)
    {
        return (VideoEncoderBuffer**)(*(byte**)s + 16);
    }

    /// <summary>
    /// Compares only the stored node addresses, so it is true exactly when IteratorEqual would be
    /// false.
    /// </summary>
    internal static bool IteratorNotEqual(std.ob* s, std.ob* _Right)
    {
        return *(long*)s != *(long*)_Right;
    }

    internal static void DeleteHeld(std.oo* s)
    {
        delete(*(void**)s);
    }

    internal static std.op* ListEnd(std.od* s, std.op* result)
    {
        *(long*)result = *(long*)s;
        return result;
    }

    /// <summary>
    /// All teardown is delegated to Tidy; this wrapper adds no checks of its own.
    /// </summary>
    internal static void DestroyContainer(std.od* s)
    {
        Tidy(s);
    }

    /// <summary>
    /// Releases the node with delete without touching the VideoEncoderBuffer pointer it holds. The
    /// buffer object is neither freed nor cleaned here.
    /// </summary>
    internal static void FreeNode(std.oo* s, std.os* _Pnode)
    {
        delete(_Pnode);
    }

    internal static std.oq* InitEmpty(std.oq* s)
    {
        return s;
    }

    internal static void DeleteHeld(std.ot* s)
    {
        delete(*(void**)s);
    }

    /// <summary>
    /// The first link sits at offset 0, so the node's address doubles as the address of that link.
    /// </summary>
    internal static std.os** NodeFirstLink(std.os* _Pnode)
    {
        return (std.os**)(_Pnode);
    }

    internal static std.oe* IteratorInit(std.oe* s, std.os* _Pnode, std.ou* _Plist)
    {
        *(std.os**)s = _Pnode;
        return s;
    }

    internal static VideoEncoderBuffer** IteratorDereference(std.ob* s)
    {
        return (VideoEncoderBuffer**)(*(byte**)s + 16);
    }

    internal static bool IteratorEqual(std.ob* s, std.ob* _Right)
    {
        return *(long*)s == *(long*)_Right;
    }

    internal static void FreeNode(std.ot* s, std.os* _Pnode)
    {
        delete(_Pnode);
    }

    internal static std.ov* CopyEmpty(std.ot* s, std.ov* result)
    {
        return result;
    }

    /// <summary>
    /// The count is ignored and the block is freed in one delete. The pointer must be the one
    /// AllocateNodes returned.
    /// </summary>
    internal static void Deallocate(std.ov* s, std.os* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static std.ob* IteratorInit(std.ob* s, std.os* _Pnode, std.ou* _Plist)
    {
        *(std.os**)s = _Pnode;
        return s;
    }

    internal static std.op* IteratorInit(std.op* s, std.os* _Pnode, std.ou* _Plist)
    {
        *(std.os**)s = _Pnode;
        return s;
    }

    /// <summary>
    /// Creates the head node through BuyNode with both extra arguments zero.
    /// </summary>
    internal static std.os* BuyHeadNode(std.ot* s)
    {
        return BuyNode(s, 0L, 0L);
    }

    internal static std.ov* InitEmpty(std.ov* s)
    {
        return s;
    }

    internal static void Deallocate(std.ow* s, std.os* _Ptr, ulong count)
    {
        delete(_Ptr);
    }

    internal static std.oc* IteratorInit(std.oc* s, std.os* _Pnode, std.ou* _Plist)
    {
        *(std.os**)s = _Pnode;
        return s;
    }

    internal static std.os* IteratorNode(std.oc* s)
    {
        return *(std.os**)s;
    }

    internal static std.ow* InitEmpty(std.ow* s)
    {
        return s;
    }

    /// <summary>
    /// For 24-byte nodes, 768614336404564650 × 24 = 18446744073709551600, so the cap keeps the byte
    /// count within 64 bits. A zero count returns null without error, and an over-cap count reaches
    /// ThrowBadAlloc.
    /// </summary>
    internal static std.os* AllocateNodes(std.ov* s, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (_Count <= 768614336404564650UL)
            {
                memory = @new(_Count * 24UL);
            }
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.os*)memory;
    }

    internal static std.os* AllocateNodes(std.ow* s, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (_Count <= 768614336404564650UL)
            {
                memory = @new(_Count * 24UL);
            }
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.os*)memory;
    }

    internal static VideoEncoderBuffer** gwq(VideoEncoderBuffer** _Val)
    {
        return _Val;
    }

    internal static VideoEncoderBuffer** gwr(VideoEncoderBuffer** _Val)
    {
        return _Val;
    }

    internal static std.os** gws(std.os** _Val)
    {
        return _Val;
    }

    internal static void DestroyNodeRef(std.ov* s, std.os** _Ptr)
    {
    }

    /// <summary>
    /// Only a pointer is stored, so destroying the value does nothing. The VideoEncoderBuffer it
    /// points to is left alive and belongs to whoever created it.
    /// </summary>
    internal static void DestroyValue(std.ov* s, VideoEncoderBuffer** _Ptr)
    {
    }

    /// <summary>
    /// Copies the node pointer at source into _Ptr when _Ptr is non-null. The finally block deletes
    /// _Ptr only if that copy throws.
    /// </summary>
    internal static void ConstructNodeRef(std.ov* s, std.os** _Ptr, std.os** source)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *source;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    /// <summary>
    /// The hint is ignored; this is otherwise identical to the std.ov and std.ow overloads, with
    /// the same cap and null result for zero.
    /// </summary>
    internal static std.os* AllocateNodes(ulong _Count, std.os* hint)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (_Count <= 768614336404564650UL)
            {
                memory = @new(_Count * 24UL);
            }
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.os*)memory;
    }

    /// <summary>
    /// Returns the same 24-byte-node cap that AllocateNodes enforces, so size checks and allocation
    /// agree.
    /// </summary>
    internal static ulong MaxSize(std.od* s)
    {
        return 768614336404564650UL;
    }

    internal static ulong MaxSize(std.ov* s)
    {
        return 768614336404564650UL;
    }

    internal static ulong TraitsMaxSize(std.ow* _Al)
    {
        return 768614336404564650UL;
    }

    internal static ulong MaxSize(std.ow* s)
    {
        return 768614336404564650UL;
    }

    internal static VideoEncoderBuffer** gxc(VideoEncoderBuffer** _Arg)
    {
        return _Arg;
    }

    internal static void TraitsDestroyNodeRef(std.ow* _Al, std.os** _Ptr)
    {
    }

    /// <summary>
    /// Does nothing, matching DestroyValue: the stored VideoEncoderBuffer pointer is left
    /// untouched.
    /// </summary>
    internal static void TraitsDestroyValue(std.ow* _Al, VideoEncoderBuffer** _Ptr)
    {
    }

    internal static std.os** gxg(std.os** _Arg)
    {
        return _Arg;
    }
}
