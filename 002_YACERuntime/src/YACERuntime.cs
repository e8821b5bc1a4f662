internal partial class Module1
{
    /// <summary>
    /// Stores the critical-section pointer in the first pointer-sized field of self and then enters
    /// the section. The store comes first because AutoLockCSDestruct reads only that field to know
    /// which section to leave. Pair each construct with one destruct on the same thread, since a
    /// Win32 critical section belongs to the thread that entered it and must be left once per
    /// entry.
    /// </summary>
    internal static unsafe AutoLockCS* AutoLockCSConstruct(AutoLockCS* self, _RTL_CRITICAL_SECTION* pCriticalSection)
    {
        *(_RTL_CRITICAL_SECTION**)self = pCriticalSection;
        // EnterCriticalSection blocks until no other thread owns the section; a thread that
        // already owns it enters again at once, and each entry needs its own leave.
        EnterCriticalSection(pCriticalSection);
        return self;
    }

    internal static unsafe void AutoLockCSDestruct(AutoLockCS* self)
    {
        // Leaves the section whose address AutoLockCSConstruct stored. Calling this twice for one
        // construct leaves the section twice.
        LeaveCriticalSection(*(_RTL_CRITICAL_SECTION**)self);
    }

    /// <summary>
    /// Copies the managed text into unmanaged memory as ANSI bytes with a trailing zero and keeps
    /// the buffer address in the first field of self. A null text gives IntPtr.Zero, which
    /// AutoStringDestruct then skips.
    /// </summary>
    internal static unsafe YACERuntime.AutoString* AutoStringConstruct(YACERuntime.AutoString* self, string text)
    {
        *(System.IntPtr*)self = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(text);
        return self;
    }

    /// <summary>
    /// Frees the buffer stored by AutoStringConstruct. Call it once per construct: the field still
    /// holds the old address after the buffer is freed.
    /// </summary>
    internal static unsafe void AutoStringDestruct(YACERuntime.AutoString* self)
    {
        System.IntPtr buffer = *(System.IntPtr*)self;
        // A zero address means nothing was allocated, for example when the constructed text was
        // null, so there is nothing to free.
        if (buffer != System.IntPtr.Zero)
        {
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
        }
    }

    /// <summary>
    /// Hands out the stored buffer as a byte pointer with no copy. It stays valid only until
    /// AutoStringDestruct runs, and it is null when the text was null.
    /// </summary>
    internal static unsafe sbyte* AutoStringToChars(YACERuntime.AutoString* self)
    {
        return *(sbyte**)self;
    }

    /// <summary>
    /// Reads and writes no memory and only returns self. Every InitEmpty, CopyEmpty and AssignEmpty
    /// in this class follows the same pattern, returning self or result untouched.
    /// </summary>
    internal static unsafe std._Ignore* InitEmpty(std._Ignore* self)
    {
        return self;
    }

    internal static unsafe std.ck* InitEmpty(std.ck* self)
    {
        return self;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.ck* AssignEmpty(std.ck* self, std.ck* other)
    {
        return self;
    }

    /// <summary>
    /// Copies the first pointer field of self into result and returns result. MapEnd with the same
    /// argument types does the identical copy, so both calls yield the same position.
    /// </summary>
    internal static unsafe std.ch* HeadIterator(std.cn* self, std.ch* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    /// <summary>
    /// The element lies 32 bytes past the start of the node the iterator points at. IteratorPointer
    /// and the std.ct overloads use the same offset, so every access path returns the same address.
    /// </summary>
    internal static unsafe std.co* IteratorDereference(std.ch* self)
    {
        return (std.co*)(*(byte**)self + 32);
    }

    /// <summary>
    /// Moves to the next node through IncrementIterator by casting to std.cw*. This works because
    /// the node pointer sits at offset 0 in both iterator layouts, and that is the field
    /// IteratorNode reads.
    /// </summary>
    internal static unsafe std.ch* IteratorNext(std.ch* self)
    {
        IncrementIterator((std.cw*)self);
        return self;
    }

    /// <summary>
    /// Two positions differ exactly when their node pointers differ; the stored elements are never
    /// compared.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEqual(std.ch* self, std.ch* _Right)
    {
        return *(void**)self != *(void**)_Right;
    }

    /// <summary>
    /// Passes the pointer kept in the first field of self to delete. The field still holds that
    /// address afterwards, so each held pointer should go through here once.
    /// </summary>
    internal static unsafe void DeleteHeld(std.cp* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe void DeleteHeld(std.cq* self)
    {
        delete(*(void**)self);
    }

    /// <summary>
    /// Same copy as HeadIterator, but it produces a std.ct iterator so it can be compared with the
    /// result of MapFind.
    /// </summary>
    internal static unsafe std.ct* MapEnd(std.cn* self, std.ct* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    internal static unsafe std.ch* MapEnd(std.cn* self, std.ch* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    /// <summary>
    /// FindNode searches self for the key, and the node pointer it returns becomes the only field
    /// written into result.
    /// </summary>
    internal static unsafe std.ct* MapFind(std.cn* self, std.ct* result, std.cm* _Keyval)
    {
        *(void**)result = FindNode(self, _Keyval);
        return result;
    }

    /// <summary>
    /// The first field of self points at a node. The address of that node's offset-0 pointer slot
    /// is returned, so callers can read or replace the link in place.
    /// </summary>
    internal static unsafe std.cu** MapLeftmostRef(std.cn* self)
    {
        return *(std.cu***)self;
    }

    /// <summary>
    /// Same node as MapLeftmostRef, but the slot is 16 bytes in.
    /// </summary>
    internal static unsafe std.cu** MapRightmostRef(std.cn* self)
    {
        return (std.cu**)(*(byte**)self + 16);
    }

    /// <summary>
    /// Same node again; this slot is 8 bytes in, between the slots used by MapLeftmostRef and
    /// MapRightmostRef.
    /// </summary>
    internal static unsafe std.cu** MapRootRef(std.cn* self)
    {
        return (std.cu**)(*(byte**)self + 8);
    }

    /// <summary>
    /// Ordering of std.cm keys is decided entirely by StringLess; the comparator object self is
    /// never read.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool KeyLess(std.cr* self, std.cm* _Left, std.cm* _Right)
    {
        return StringLess(_Left, _Right);
    }

    internal static unsafe std.cr* CopyEmpty(std.cp* self, std.cr* result)
    {
        return result;
    }

    internal static unsafe std.cs* InitEmpty(std.cs* self)
    {
        return self;
    }

    internal static unsafe void DeleteHeld(std.cv* self)
    {
        delete(*(void**)self);
    }

    /// <summary>
    /// Same 32-byte offset as IteratorDereference, so a pointer and a reference to the current
    /// element always share one address.
    /// </summary>
    internal static unsafe std.co* IteratorPointer(std.ch* self)
    {
        return (std.co*)(*(byte**)self + 32);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorEqual(std.ch* self, std.ch* _Right)
    {
        return *(void**)self == *(void**)_Right;
    }

    /// <summary>
    /// Returns the node pointer at offset 0, the same field the IteratorInit overloads write.
    /// </summary>
    internal static unsafe std.cu* IteratorNode(std.cw* self)
    {
        return *(std.cu**)self;
    }

    internal static unsafe std.co* IteratorDereference(std.ct* self)
    {
        return (std.co*)(*(byte**)self + 32);
    }

    internal static unsafe std.co* ValueAddress(std.co* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Reinterprets the start of the stored value as its key, so the key must sit at offset 0 of
    /// std.co; KeyFromValue relies on the same layout.
    /// </summary>
    internal static unsafe std.cm* MapKeyOf(std.cn* self, std.co* _Val)
    {
        return (std.cm*)_Val;
    }

    /// <summary>
    /// Releases only the node memory. Nothing here calls DeletePair on the value inside the node;
    /// that is done by DestroyValue.
    /// </summary>
    internal static unsafe void FreeNode(std.cv* self, std.cu* _Pnode)
    {
        delete(_Pnode);
    }

    internal static unsafe std.cy* CopyEmpty(std.cv* self, std.cy* result)
    {
        return result;
    }

    /// <summary>
    /// The block is released with a single delete, so _Count plays no part here.
    /// </summary>
    internal static unsafe void Deallocate(std.cy* self, std.cu* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Offset 0 of the node is treated as a link slot, and its address is returned. This is the
    /// same slot MapLeftmostRef reaches through the head node.
    /// </summary>
    internal static unsafe std.cu** NodeFirstLink(std.cu* _Pnode)
    {
        return (std.cu**)_Pnode;
    }

    /// <summary>
    /// Stores the node pointer in the first field of self; _Plist is not stored anywhere.
    /// </summary>
    internal static unsafe std.ch* IteratorInit(std.ch* self, std.cu* _Pnode, std.cz* _Plist)
    {
        *(std.cu**)self = _Pnode;
        return self;
    }

    internal static unsafe std.ct* IteratorInit(std.ct* self, std.cu* _Pnode, std.cz* _Plist)
    {
        *(std.cu**)self = _Pnode;
        return self;
    }

    internal static unsafe std.co* IteratorPointer(std.ct* self)
    {
        return (std.co*)(*(byte**)self + 32);
    }

    internal static unsafe std.co* ValueForward(std.co* _Val)
    {
        return _Val;
    }

    internal static unsafe std.cy* InitEmpty(std.cy* self)
    {
        return self;
    }

    internal static unsafe void Deallocate(std.db* self, std.cu* _Ptr, ulong count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.cw* IteratorInit(std.cw* self, std.cu* _Pnode, std.cz* _Plist)
    {
        *(std.cu**)self = _Pnode;
        return self;
    }

    internal static unsafe std.db* InitEmpty(std.db* self)
    {
        return self;
    }

    internal static unsafe std.cu* AllocateNodes(std.cy* self, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0ul)
        {
            if (_Count > ulong.MaxValue / 96ul || (memory = @new(_Count * 96ul)) == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.cu*)memory;
    }

    /// <summary>
    /// Same size rule and failure handling as the std.cy overload, keyed on std.db instead.
    /// </summary>
    internal static unsafe std.cu* AllocateNodes(std.db* self, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0ul)
        {
            if (_Count > ulong.MaxValue / 96ul || (memory = @new(_Count * 96ul)) == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.cu*)memory;
    }

    internal static unsafe std.cm* ForwardKey(std.cm* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Keeps the key's address, not a copy of the key, so the key must outlive the tuple.
    /// </summary>
    internal static unsafe std.dc* TupleConstruct(std.dc* self, std.cm* key)
    {
        *(std.cm**)self = key;
        return self;
    }

    internal static unsafe std.co* ValueUnfancy(std.co* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Runs DeletePair on the stored value with 0 as its second argument. The allocator argument
    /// self is not used.
    /// </summary>
    internal static unsafe void DestroyValue(std.cy* self, std.co* _Ptr)
    {
        DeletePair(_Ptr, 0u);
    }

    internal static unsafe std.co* ValueAddressOf(std.co* _Val)
    {
        return _Val;
    }

    internal static unsafe std.cm* KeyFromValue(std.co* _Val)
    {
        return (std.cm*)_Val;
    }

    internal static unsafe std.cu** ForwardNodeRef(std.cu** _Val)
    {
        return _Val;
    }

    /// <summary>
    /// A node-pointer slot needs no teardown, so this does nothing. TraitsDestroyNodeRef and the
    /// std.db overload are empty in the same way.
    /// </summary>
    internal static unsafe void DestroyNodeRef(std.cy* self, std.cu** _Ptr)
    {
    }

    /// <summary>
    /// Exchanges two single bytes through a temporary. If both pointers are the same, the byte is
    /// left unchanged.
    /// </summary>
    internal static unsafe void SwapBytes(sbyte* _Left, sbyte* _Right)
    {
        sbyte temp = *_Left;
        *_Left = *_Right;
        *_Right = temp;
    }

    /// <summary>
    /// A null destination is skipped without writing; otherwise the node pointer held in source is
    /// copied into it.
    /// </summary>
    internal static unsafe void ConstructNodeRef(std.cy* self, std.cu** _Ptr, std.cu** source)
    {
        if (_Ptr != null)
        {
            *_Ptr = *source;
        }
    }

    /// <summary>
    /// Same 96-byte node sizing, overflow guard and zero-count null as the other overloads. The
    /// hint is never read.
    /// </summary>
    internal static unsafe std.cu* AllocateNodes(ulong _Count, std.cu* hint)
    {
        void* memory = null;
        if (_Count != 0ul)
        {
            if (_Count > ulong.MaxValue / 96ul || (memory = @new(_Count * 96ul)) == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.cu*)memory;
    }

    /// <summary>
    /// Like TupleConstruct, this stores the key's address rather than the key itself.
    /// </summary>
    internal static unsafe std.dc* TupleConstructFrom(std.dc* self, std.cm* _This_arg)
    {
        *(std.cm**)self = _This_arg;
        return self;
    }

    internal static unsafe std.piecewise_construct_t* ForwardPiecewise(std.piecewise_construct_t* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.dc* ForwardTuple(std.dc* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.ck* ForwardTupleBase(std.ck* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same teardown as DestroyValue: the value goes to DeletePair with 0, and _Al is not read.
    /// </summary>
    internal static unsafe void TraitsDestroyValue(std.db* _Al, std.co* _Ptr)
    {
        DeletePair(_Ptr, 0u);
    }

    internal static unsafe void TraitsDestroyNodeRef(std.db* _Al, std.cu** _Ptr)
    {
    }

    internal static unsafe sbyte* ForwardBytes(sbyte* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.cu** MoveNodeRef(std.cu** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same null-skipping pointer copy as ConstructNodeRef.
    /// </summary>
    internal static unsafe void TraitsConstructNodeRef(std.db* _Al, std.cu** _Ptr, std.cu** source)
    {
        if (_Ptr != null)
        {
            *_Ptr = *source;
        }
    }

    internal static unsafe void FreeNode(std.cq* self, std.cu* _Pnode)
    {
        delete(_Pnode);
    }

    /// <summary>
    /// An iterator built without a node holds null. IteratorEqual reports two such iterators as
    /// equal.
    /// </summary>
    internal static unsafe std.ch* IteratorInit(std.ch* self)
    {
        *(void**)self = null;
        return self;
    }

    /// <summary>
    /// Steps back through DecrementIterator, using the same std.cw* cast as IteratorNext.
    /// </summary>
    internal static unsafe std.ch* IteratorDecrement(std.ch* self)
    {
        DecrementIterator((std.cw*)self);
        return self;
    }

    internal static unsafe std.cw* IteratorInit(std.cw* self)
    {
        *(void**)self = null;
        return self;
    }

    /// <summary>
    /// Keeps only the key's address in the first field of the holder.
    /// </summary>
    internal static unsafe std.df* HolderInit(std.df* self, std.cm* _Arg)
    {
        *(std.cm**)self = _Arg;
        return self;
    }

    internal static unsafe std.co* ValueMove(std.co* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same DeletePair call as the std.cy overload, with the same unused allocator argument.
    /// </summary>
    internal static unsafe void DestroyValue(std.db* self, std.co* _Ptr)
    {
        DeletePair(_Ptr, 0u);
    }

    internal static unsafe void DestroyNodeRef(std.db* self, std.cu** _Ptr)
    {
    }

    /// <summary>
    /// Copies the node pointer only when the destination is non-null, matching the std.cy overload.
    /// </summary>
    internal static unsafe void ConstructNodeRef(std.db* self, std.cu** _Ptr, std.cu** source)
    {
        if (_Ptr != null)
        {
            *_Ptr = *source;
        }
    }

    /// <summary>
    /// ulong.MaxValue / 96 is the largest count AllocateNodes accepts, so this limit and the
    /// allocation guard agree: any count up to this value, multiplied by 96, still fits in 64 bits.
    /// </summary>
    internal static unsafe ulong MaxSize(std.cn* self)
    {
        return ulong.MaxValue / 96ul;
    }

    internal static unsafe std.ct* IteratorDecrement(std.ct* self)
    {
        DecrementIterator((std.cw*)self);
        return self;
    }

    internal static unsafe ulong MaxSize(std.cy* self)
    {
        return ulong.MaxValue / 96ul;
    }

    internal static unsafe ulong TraitsMaxSize(std.db* _Al)
    {
        return ulong.MaxValue / 96ul;
    }

    internal static unsafe ulong MaxSize(std.db* self)
    {
        return ulong.MaxValue / 96ul;
    }

    /// <summary>
    /// Returns the node it was given; the value argument is ignored.
    /// </summary>
    internal static unsafe std.cu* ReturnNode(std.cn* self, std.cu* _Node, std.co* value)
    {
        return _Node;
    }

    internal static unsafe std.ct* ForwardIterator(std.ct* _Arg)
    {
        return _Arg;
    }

    internal static unsafe bool* ForwardFlag(bool* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.ct* MoveIterator(std.ct* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies only the stored key pointer, so afterwards both tuples refer to the same key object.
    /// </summary>
    internal static unsafe std.dc* TupleCopy(std.dc* self, std.dc* _Right)
    {
        *(void**)self = *(void**)_Right;
        return self;
    }

    /// <summary>
    /// The cast keeps the address, so the std.ck view starts at the same bytes as the tuple.
    /// </summary>
    internal static unsafe std.ck* TupleAsBase(std.dc* self)
    {
        return (std.ck*)self;
    }

    internal static unsafe std.cm* MoveKey(std.cm* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.dc* MoveTuple(std.dc* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Reads back the key address that TupleConstruct or TupleConstructFrom stored.
    /// </summary>
    internal static unsafe std.cm* TupleGet(std.dc* _Tuple)
    {
        return *(std.cm**)_Tuple;
    }

    /// <summary>
    /// Hands the key to TidyString with true and 0 as its flag and size arguments.
    /// </summary>
    internal static unsafe void DestroyKey(std.cm* self)
    {
        TidyString(self, true, 0ul);
    }

    internal static unsafe void InitFromAllocator(std.dj* self, std.dl* allocator)
    {
    }

    /// <summary>
    /// Always reports two std.dk allocators as equal. Their Deallocate calls delete without reading
    /// self, so memory from one can be released through any other.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AllocatorsEqual(std.dk* left, std.dk* right)
    {
        return true;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.dk* AssignEmpty(std.dk* self, std.dk* other)
    {
        return self;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AllocatorsEqual(std.dl* _Left, std.dl* _Right)
    {
        return true;
    }

    /// <summary>
    /// Always false, the exact opposite of AllocatorsEqual for std.dl.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AllocatorsNotEqual(std.dl* _Left, std.dl* _Right)
    {
        return false;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorEqual(std.j* self, std.j* _Right)
    {
        return *(void**)self == *(void**)_Right;
    }

    /// <summary>
    /// long.MaxValue is the same bound that AllocateChars enforces for std.dk.
    /// </summary>
    internal static unsafe ulong MaxSize(std.dk* self)
    {
        return (ulong)long.MaxValue;
    }

    internal static unsafe ulong TraitsMaxSize(std.dk* _Al)
    {
        return (ulong)long.MaxValue;
    }

    internal static unsafe ulong MaxSize(std.dl* self)
    {
        return (ulong)long.MaxValue;
    }

    /// <summary>
    /// One below the char allocator limit. A request of MaxSize + 1 characters equals
    /// long.MaxValue, which still passes the AllocateChars guard.
    /// </summary>
    internal static unsafe ulong MaxSize(std.cm* self)
    {
        return (ulong)long.MaxValue - 1ul;
    }

    internal static unsafe char* AllocateChars(ulong _Count, char* hint)
    {
        void* memory = null;
        if (_Count != 0ul)
        {
            if (_Count > (ulong)long.MaxValue || (memory = @new(_Count * 2ul)) == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (char*)memory;
    }

    /// <summary>
    /// Same rules as the hint overload; the allocator self is not read.
    /// </summary>
    internal static unsafe char* AllocateChars(std.dk* self, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0ul)
        {
            if (_Count > (ulong)long.MaxValue || (memory = @new(_Count * 2ul)) == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (char*)memory;
    }

    internal static unsafe char* AllocateChars(std.dl* self, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0ul)
        {
            if (_Count > (ulong)long.MaxValue || (memory = @new(_Count * 2ul)) == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (char*)memory;
    }

    /// <summary>
    /// Returns the raw character pointer held in the iterator's first field.
    /// </summary>
    internal static unsafe char* StringIteratorPointer(std.j* self)
    {
        return *(char**)self;
    }

    internal static unsafe char* StringIteratorPointer(std.l* self)
    {
        return *(char**)self;
    }

    internal static unsafe void StringIteratorCompat(std.j* self, std.j* other)
    {
    }

    /// <summary>
    /// Pointer subtraction on char* counts characters, not bytes: two iterators 8 bytes apart give
    /// 4. The result is negative when self lies before _Right.
    /// </summary>
    internal static unsafe long StringIteratorDifference(std.j* self, std.j* _Right)
    {
        return *(char**)self - *(char**)_Right;
    }

    /// <summary>
    /// Iterators are not tracked by their container here, so adopting a parent does nothing.
    /// </summary>
    internal static unsafe void IteratorAdopt(std._Iterator_base0* self, void* parent)
    {
    }

    /// <summary>
    /// Stores the character position; _Pstring is not recorded.
    /// </summary>
    internal static unsafe std.j* StringIteratorInit(std.j* self, char* _Parg, std._Container_base0* _Pstring)
    {
        *(char**)self = _Parg;
        return self;
    }

    internal static unsafe std.l* StringIteratorInit(std.l* self, char* _Parg, std._Container_base0* _Pstring)
    {
        *(char**)self = _Parg;
        return self;
    }

    /// <summary>
    /// Converts the count of 2-byte characters into bytes for memmove, which copies correctly even
    /// when the two ranges overlap.
    /// </summary>
    internal static unsafe char* wmemmove(char* _S1, char* _S2, ulong _N)
    {
        return (char*)memmove(_S1, _S2, _N * 2ul);
    }

    /// <summary>
    /// A zero count returns _First1 without calling memmove; any other count moves _Count * 2 bytes
    /// and returns the destination that memmove reports.
    /// </summary>
    internal static unsafe char* MoveChars(char* _First1, char* _First2, ulong _Count)
    {
        char* result;
        if (_Count == 0ul)
        {
            result = _First1;
        }
        else
        {
            result = (char*)memmove(_First1, _First2, _Count * 2ul);
        }
        return result;
    }

    /// <summary>
    /// Placement form: the size is ignored and _Where is returned, so the object is built in memory
    /// the caller already owns.
    /// </summary>
    internal static unsafe void* @new(ulong size, void* _Where)
    {
        return _Where;
    }

    /// <summary>
    /// Placement memory belongs to the caller, so there is nothing to release.
    /// </summary>
    internal static unsafe void delete(void* pointer, void* place)
    {
    }

    /// <summary>
    /// Writes the character pointer from source only when the destination slot is non-null.
    /// TraitsConstructCharRef and the std.dl overload do the same.
    /// </summary>
    internal static unsafe void ConstructCharRef(std.dk* self, char** _Ptr, char** source)
    {
        if (_Ptr != null)
        {
            *_Ptr = *source;
        }
    }

    internal static unsafe void TraitsConstructCharRef(std.dk* _Al, char** _Ptr, char** source)
    {
        if (_Ptr != null)
        {
            *_Ptr = *source;
        }
    }

    internal static unsafe char** ForwardCharRef(char** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void ConstructCharRef(std.dl* self, char** _Ptr, char** source)
    {
        if (_Ptr != null)
        {
            *_Ptr = *source;
        }
    }

    /// <summary>
    /// Character-pointer slots need no teardown; this and the other DestroyCharRef forms are empty.
    /// </summary>
    internal static unsafe void DestroyCharRef(std.dk* self, char** _Ptr)
    {
    }

    internal static unsafe void TraitsDestroyCharRef(std.dk* _Al, char** _Ptr)
    {
    }

    internal static unsafe void DestroyCharRef(std.dl* self, char** _Ptr)
    {
    }

    /// <summary>
    /// The whole block goes to a single delete, and the count is ignored.
    /// </summary>
    internal static unsafe void Deallocate(std.dk* self, char* _Ptr, ulong count)
    {
        delete(_Ptr);
    }

    internal static unsafe void Deallocate(std.dl* self, char* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.dk* InitEmpty(std.dk* self)
    {
        return self;
    }

    internal static unsafe std.dl* InitEmpty(std.dl* self)
    {
        return self;
    }

    internal static unsafe std.dl* CopyEmpty(std.dj* self, std.dl* result)
    {
        return result;
    }

    /// <summary>
    /// Copies exactly one character from _Right to _Left.
    /// </summary>
    internal static unsafe void AssignChar(char* _Left, char* _Right)
    {
        *_Left = *_Right;
    }

    internal static unsafe char* ForwardChar(char* _Val)
    {
        return _Val;
    }

    internal static unsafe std.cm* KeyAddress(std.cm* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// The address check prevents self-assignment. Without it, TidyString would run on the same
    /// string that is then passed to ezj as the source. Self is returned in both paths.
    /// </summary>
    internal static unsafe std.cm* AssignKey(std.cm* self, std.cm* _Right)
    {
        if (self != _Right)
        {
            TidyString(self, true, 0ul);
            ezj(self, _Right);
        }
        return self;
    }

    /// <summary>
    /// Writes the native path pointer into the first field of self and leaves every other field as
    /// it was.
    /// </summary>
    internal static unsafe void GraphicsPathInit(Gdiplus.GraphicsPath* self, Gdiplus.GpPath* nativePath)
    {
        *(Gdiplus.GpPath**)self = nativePath;
    }

    /// <summary>
    /// A negative HRESULT signals failure and goes to _com_issue_error. Zero and positive values,
    /// such as S_OK and S_FALSE, pass silently.
    /// </summary>
    internal static void CheckError(int hr)
    {
        if (hr < 0)
        {
            _com_issue_error(hr);
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe _variant_t* VariantCopyConstruct(_variant_t* self, _variant_t* varSrc)
    {
        // VariantInit must run first because VariantCopy clears the destination before copying
        // into it. Without this, VariantCopy would clear whatever uninitialized bytes self held.
        VariantInit((tagVARIANT*)self);
        int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
        if (hr < 0)
        {
            _com_issue_error(hr);
        }
        return self;
    }

    /// <summary>
    /// A plain pointer cast with no offset applied, so the returned interface pointer has the same
    /// address as the window object.
    /// </summary>
    internal static unsafe IAudioCapture* AsAudioCapture(RenderWindow* self)
    {
        return (IAudioCapture*)self;
    }

    internal static unsafe void GetLocalizedText(int textId, char* pBuffer, ulong bufferSize)
    {
        // LoadStringW measures the buffer in characters, not bytes. bufferSize is narrowed to int
        // for it, and the count LoadStringW returns is not passed back to the caller.
        LoadStringW(s_hMod, (uint)textId, pBuffer, (int)bufferSize);
    }

    /// <summary>
    /// Thread entry routine. The context pointer is taken to be the window, and 0 is returned once
    /// RunWindowThread returns.
    /// </summary>
    internal static unsafe uint DirectXWindowThreadProc(void* pContext)
    {
        RunWindowThread((DirectXWindow*)pContext);
        return 0u;
    }

    internal static unsafe long DirectXWindowProc(HWND__* hWnd, uint msg, ulong wParam, long lParam)
    {
        // -21 is GWLP_USERDATA
        long userData = GetWindowLongPtrW(hWnd, -21);
        // While the user-data slot is still zero, any message arriving goes straight to
        // DefWindowProcW. Once the slot is set, HandleWindowMessage receives the stored value
        // along with the message.
        if (userData != 0L)
        {
            return HandleWindowMessage(userData, hWnd, msg, wParam, lParam);
        }
        return DefWindowProcW(hWnd, msg, wParam, lParam);
    }

    /// <summary>
    /// Returns whatever hoz reports, unchanged.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool CheckDisplaySupport()
    {
        return hoz();
    }

    /// <summary>
    /// Passes all five arguments unchanged to hoy and returns its result as the mode index.
    /// </summary>
    internal static int FindDisplayMode(int width, int height, int fpsNumerator, int fpsDenumerator, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool stereo)
    {
        return hoy(width, height, fpsNumerator, fpsDenumerator, stereo);
    }

    /// <summary>
    /// Passes the index and every output pointer straight to hox, which fills them; its boolean
    /// result is returned as is.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool GetDisplayMode(int index, int* width, int* height, int* refreshNumerator, int* refreshDenumerator, bool* stereo, bool* useable)
    {
        return hox(index, width, height, refreshNumerator, refreshDenumerator, stereo, useable);
    }

    /// <summary>
    /// Casts self to std.er* and takes the same fob path as the std.er overload, passing false and
    /// akl unchanged. The caller's result buffer is filled and returned.
    /// </summary>
    internal static unsafe std.eq* SetInsert(std.ep* self, std.eq* result, int* _Val)
    {
        fob((std.er*)self, result, false, _Val, akl);
        return result;
    }

    internal static unsafe std.et* MapEnd(std.es* self, std.et* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    internal static unsafe std.ew* MapEnd(std.eu* self, std.ew* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    internal static unsafe std.ey* MapEnd(std.ex* self, std.ey* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    /// <summary>
    /// Elements of these nodes sit 28 bytes in. IteratorPointer(std.et*) and
    /// IteratorDereference(std.dy*) use the same offset.
    /// </summary>
    internal static unsafe std.ez* IteratorDereference(std.et* self)
    {
        return (std.ez*)(*(byte**)self + 28);
    }

    internal static unsafe std.et* IteratorNext(std.et* self)
    {
        IncrementIterator((std.fy*)self);
        return self;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorEqual(std.dy* self, std.dy* _Right)
    {
        return *(void**)self == *(void**)_Right;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEqual(std.dy* self, std.dy* _Right)
    {
        return *(void**)self != *(void**)_Right;
    }

    /// <summary>
    /// For this node type the element starts 16 bytes in, the same offset used by
    /// IteratorDereference(std.fa*).
    /// </summary>
    internal static unsafe std.ev* IteratorDereference(std.ew* self)
    {
        return (std.ev*)(*(byte**)self + 16);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEqual(std.fa* self, std.fa* _Right)
    {
        return *(void**)self != *(void**)_Right;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEqual(std.dx* self, std.dx* _Right)
    {
        return *(void**)self != *(void**)_Right;
    }

    /// <summary>
    /// The key-map item is found 16 bytes into the node, read through the iterator's node pointer.
    /// </summary>
    internal static unsafe KeyboardManager.KeyMapItem* IteratorDereference(std.ey* self)
    {
        return (KeyboardManager.KeyMapItem*)(*(byte**)self + 16);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEqual(std.ey* self, std.ey* _Right)
    {
        return *(void**)self != *(void**)_Right;
    }

    /// <summary>
    /// Returns the held pointer without changing ownership; the holder still keeps it.
    /// </summary>
    internal static unsafe ScreenTextureBuffer* GetPointer(std.en* self)
    {
        return *(ScreenTextureBuffer**)self;
    }

    internal static unsafe LayerTextureBuffer* GetPointer(std.em* self)
    {
        return *(LayerTextureBuffer**)self;
    }

    /// <summary>
    /// True when the first field holds any non-null pointer.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool HasPointer(std.em* self)
    {
        return *(void**)self != null;
    }

    internal static unsafe void DeleteHeld(std.fd* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe void DeleteHeld(std.fe* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe void DeleteHeld(std.ff* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe void DeleteHeld(std.fg* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe void DeleteHeld(std.fh* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe void DeleteHeld(std.fi* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe std.eq* SetInsert(std.er* self, std.eq* result, int* _Val)
    {
        fob(self, result, false, _Val, akl);
        return result;
    }

    /// <summary>
    /// fhk writes its answer into result, which is then returned to the caller.
    /// </summary>
    internal static unsafe std.fj* SetLookup(std.er* self, std.fj* result, int* _Keyval)
    {
        fhk(self, result, _Keyval);
        return result;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool KeyLess(std.fl* self, int* _Left, int* _Right)
    {
        // int keys are ordered by plain numeric comparison, so equal values count as neither less
        // nor greater.
        return *_Left < *_Right;
    }

    internal static unsafe std.fl* CopyEmpty(std.fm* self, std.fl* result)
    {
        return result;
    }

    /// <summary>
    /// FindNode's node pointer becomes the only field written into result.
    /// </summary>
    internal static unsafe std.et* MapFind(std.es* self, std.et* result, int* _Keyval)
    {
        *(void**)result = FindNode(self, _Keyval);
        return result;
    }

    /// <summary>
    /// Returns the address of the offset-0 slot of the node that self's first field points at.
    /// </summary>
    internal static unsafe std.fo** MapLeftmostRef(std.es* self)
    {
        return *(std.fo***)self;
    }

    internal static unsafe std.fl* CopyEmpty(std.fd* self, std.fl* result)
    {
        return result;
    }

    internal static unsafe void DeleteHeld(std.fp* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe std.fq* CopyEmpty(std.fp* self, std.fq* result)
    {
        return result;
    }

    internal static unsafe std.fq* CopyEmpty(std.fq* self, std.fq* result)
    {
        return result;
    }

    internal static unsafe std.fr* MapEnd(std.eu* self, std.fr* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    /// <summary>
    /// Frees the node memory only; the node's contents are not torn down here.
    /// </summary>
    internal static unsafe void FreeNode(std.fs* self, std.ft* _Pnode)
    {
        delete(_Pnode);
    }

    internal static unsafe std.ft** NodeFirstLink(std.ft* _Pnode)
    {
        return (std.ft**)_Pnode;
    }

    internal static unsafe std.ey* HeadIterator(std.ex* self, std.ey* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    internal static unsafe std.fw** NodeFirstLink(std.fw* _Pnode)
    {
        return (std.fw**)_Pnode;
    }

    internal static unsafe std.et* IteratorInit(std.et* self, std.fo* _Pnode, std.fx* _Plist)
    {
        *(std.fo**)self = _Pnode;
        return self;
    }

    /// <summary>
    /// Same 28-byte offset as IteratorDereference(std.et*), so both return one address.
    /// </summary>
    internal static unsafe std.ez* IteratorPointer(std.et* self)
    {
        return (std.ez*)(*(byte**)self + 28);
    }

    internal static unsafe std.ez* IteratorDereference(std.dy* self)
    {
        return (std.ez*)(*(byte**)self + 28);
    }

    internal static unsafe std.dy* IteratorNext(std.dy* self)
    {
        IncrementIterator((std.fy*)self);
        return self;
    }

    internal static unsafe std.fo* IteratorNode(std.fy* self)
    {
        return *(std.fo**)self;
    }

    /// <summary>
    /// Stores the node pointer; _Plist is ignored.
    /// </summary>
    internal static unsafe std.ew* IteratorInit(std.ew* self, std.ft* _Pnode, std.fu* _Plist)
    {
        *(std.ft**)self = _Pnode;
        return self;
    }

    internal static unsafe std.ev* IteratorDereference(std.fa* self)
    {
        return (std.ev*)(*(byte**)self + 16);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorEqual(std.fa* self, std.fa* _Right)
    {
        return *(void**)self == *(void**)_Right;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorEqual(std.dx* self, std.dx* _Right)
    {
        return *(void**)self == *(void**)_Right;
    }

    internal static unsafe std.fk* GetPointer(std.fz* self)
    {
        return *(std.fk**)self;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorEqual(std.ey* self, std.ey* _Right)
    {
        return *(void**)self == *(void**)_Right;
    }

    internal static unsafe std.gc* MapEnd(std.fb* self, std.gc* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    internal static unsafe std.gc* MapFind(std.fb* self, std.gc* result, ViewModes* _Keyval)
    {
        *(void**)result = FindNode(self, _Keyval);
        return result;
    }

    /// <summary>
    /// ViewModes values are compared by their underlying numeric value.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool KeyLess(std.ga* self, ViewModes* _Left, ViewModes* _Right)
    {
        return *_Left < *_Right;
    }

    internal static unsafe std.ga* CopyEmpty(std.fe* self, std.ga* result)
    {
        return result;
    }

    internal static unsafe std.gb* InitEmpty(std.gb* self)
    {
        return self;
    }

    internal static unsafe void DeleteHeld(std.ge* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe std.gg* MapEnd(std.fc* self, std.gg* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    internal static unsafe std.gg* MapFind(std.fc* self, std.gg* result, ViewModes* _Keyval)
    {
        *(void**)result = FindNode(self, _Keyval);
        return result;
    }

    internal static unsafe std.ga* CopyEmpty(std.ff* self, std.ga* result)
    {
        return result;
    }

    internal static unsafe std.gf* InitEmpty(std.gf* self)
    {
        return self;
    }

    internal static unsafe void DeleteHeld(std.gi* self)
    {
        delete(*(void**)self);
    }

    internal static unsafe ScreenTextureBuffer* GetPointer(std.gj* self)
    {
        return *(ScreenTextureBuffer**)self;
    }

    internal static unsafe LayerTextureBuffer* GetPointer(std.gk* self)
    {
        return *(LayerTextureBuffer**)self;
    }

    /// <summary>
    /// Elements of these nodes are reached 28 bytes in.
    /// </summary>
    internal static unsafe std.gl* IteratorDereference(std.gc* self)
    {
        return (std.gl*)(*(byte**)self + 28);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorEqual(std.ea* self, std.ea* _Right)
    {
        return *(void**)self == *(void**)_Right;
    }

    internal static unsafe std.gd* GetPointer(std.gm* self)
    {
        return *(std.gd**)self;
    }

    /// <summary>
    /// Same 28-byte element offset as the std.gc iterator.
    /// </summary>
    internal static unsafe std.gn* IteratorDereference(std.gg* self)
    {
        return (std.gn*)(*(byte**)self + 28);
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorEqual(std.eb* self, std.eb* _Right)
    {
        return *(void**)self == *(void**)_Right;
    }

    internal static unsafe std.gh* GetPointer(std.go* self)
    {
        return *(std.gh**)self;
    }

    internal static unsafe std.dx* MapEnd(std.er* self, std.dx* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    /// <summary>
    /// In this container the stored value is its own key, so the pointer comes back unchanged.
    /// </summary>
    internal static unsafe int* MapKeyOf(std.er* self, int* _Val)
    {
        return _Val;
    }

    internal static unsafe std.fl* CopyEmpty(std.es* self, std.fl* result)
    {
        return result;
    }

    /// <summary>
    /// The key is read as the int at offset 0 of the stored value.
    /// </summary>
    internal static unsafe int* MapKeyOf(std.es* self, std.ez* _Val)
    {
        return (int*)_Val;
    }

    internal static unsafe void FreeNode(std.fp* self, std.fo* _Pnode)
    {
        delete(_Pnode);
    }

    internal static unsafe std.fq* InitEmpty(std.fq* self)
    {
        return self;
    }

    /// <summary>
    /// The source argument _Right is never read, so this behaves exactly like the one-argument
    /// InitEmpty.
    /// </summary>
    internal static unsafe std.fq* InitEmpty(std.fq* self, std.gq* _Right)
    {
        return self;
    }
}
