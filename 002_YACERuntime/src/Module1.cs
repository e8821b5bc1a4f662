internal partial class Module1
{
    /// <summary>
    /// Copies the 8-byte pointer held in value into the slot at _Ptr, so the slot ends up pointing
    /// at the same object. A null _Ptr turns the call into a no-op. The allocator argument is not
    /// read.
    /// </summary>
    internal static unsafe void ConstructOsSlot(std.ow* _Al, std.os** _Ptr, std.os** value)
    {
        if (_Ptr != null)
        {
            *(long*)_Ptr = *(long*)value;
        }
    }

    /// <summary>
    /// Same 8-byte pointer copy as ConstructOsSlot, here for slots that hold encoder-buffer
    /// pointers. self is not read, and a null _Ptr leaves memory untouched.
    /// </summary>
    internal static unsafe void ConstructEncoderBufferSlot(std.ov* self, VideoEncoderBuffer** _Ptr, VideoEncoderBuffer** value)
    {
        if (_Ptr != null)
        {
            *(long*)_Ptr = *(long*)value;
        }
    }

    /// <summary>
    /// Empty on purpose: the slot holds a raw pointer, so ending its life needs no work. The object
    /// it points to is left alone.
    /// </summary>
    internal static unsafe void DestroyOsSlot(std.ow* self, std.os** _Ptr)
    {
    }

    /// <summary>
    /// No-op for the same reason as DestroyOsSlot. Only the pointer slot goes away, never the
    /// buffer it refers to.
    /// </summary>
    internal static unsafe void DestroyEncoderBufferSlot(std.ow* self, VideoEncoderBuffer** _Ptr)
    {
    }

    /// <summary>
    /// Allocator-level form of the pointer-slot copy. It writes *value into *_Ptr only when _Ptr is
    /// non-null.
    /// </summary>
    internal static unsafe void AllocatorConstructOsSlot(std.ow* self, std.os** _Ptr, std.os** value)
    {
        if (_Ptr != null)
        {
            *(long*)_Ptr = *(long*)value;
        }
    }

    /// <summary>
    /// Allocator-level copy of an encoder-buffer pointer into its slot. It skips the write when
    /// _Ptr is null.
    /// </summary>
    internal static unsafe void AllocatorConstructEncoderBufferSlot(std.ow* _Al, VideoEncoderBuffer** _Ptr, VideoEncoderBuffer** value)
    {
        if (_Ptr != null)
        {
            *(long*)_Ptr = *(long*)value;
        }
    }

    /// <summary>
    /// Traits-level form of the same guarded 8-byte pointer copy.
    /// </summary>
    internal static unsafe void TraitsConstructEncoderBufferSlot(std.ow* self, VideoEncoderBuffer** _Ptr, VideoEncoderBuffer** value)
    {
        if (_Ptr != null)
        {
            *(long*)_Ptr = *(long*)value;
        }
    }

    /// <summary>
    /// The iterator's first 8 bytes hold a node address, and each node keeps its payload 16 bytes
    /// past its start. For example, a node at address 0x1000 yields its value byte at 0x1010.
    /// </summary>
    internal static unsafe byte* ListNodeValue(std.pk* self)
    {
        return (byte*)(*(long*)self + 16L);
    }

    /// <summary>
    /// The end position is the node whose address sits in the list's first field. Copying those 8
    /// bytes into result builds the end iterator, and result is returned so the call can be used
    /// inline.
    /// </summary>
    internal static unsafe std.pp* ListEnd(std.pm* self, std.pp* result)
    {
        *(long*)result = *(long*)self;
        return result;
    }

    /// <summary>
    /// Releases the list's contents through the Tidy overload that matches this list type.
    /// </summary>
    internal static unsafe void TidyList(std.pm* self)
    {
        Tidy(self);
    }

    /// <summary>
    /// Identity accessor: the storage part starts at the same address as the object passed in.
    /// </summary>
    internal static unsafe std.pq* GetListStorage(std.pq* self)
    {
        return self;
    }

    /// <summary>
    /// Deletes the node whose address is stored in the first field of self. The list object itself
    /// is not freed.
    /// </summary>
    internal static unsafe void FreeListHead(std.pr* self)
    {
        delete(*(long*)self);
    }

    /// <summary>
    /// Frees exactly one node. The container argument is not consulted.
    /// </summary>
    internal static unsafe void FreeListNode(std.pn* self, std.pt* _Pnode)
    {
        delete((void*)_Pnode);
    }

    internal static unsafe void FreeListHeadNode(std.pr* self, std.pt* _Pnode)
    {
        delete((void*)_Pnode);
    }

    /// <summary>
    /// A node's next link sits at offset 0, so the node's own address doubles as the address of its
    /// next-pointer slot.
    /// </summary>
    internal static unsafe std.pt** ListNodeNextSlot(std.pt* _Pnode)
    {
        return (std.pt**)_Pnode;
    }

    /// <summary>
    /// Stores only the node address in the iterator's first 8 bytes. The list pointer is accepted
    /// but not recorded, so the iterator carries no owner.
    /// </summary>
    internal static unsafe std.pk* InitListIterator(std.pk* self, std.pt* _Pnode, std.ps* _Plist)
    {
        *(long*)self = (long)_Pnode;
        return self;
    }

    /// <summary>
    /// Const iterator built the same way: it holds the node address and nothing else.
    /// </summary>
    internal static unsafe std.po* InitListConstIterator(std.po* self, std.pt* _Pnode, std.ps* _Plist)
    {
        *(long*)self = (long)_Pnode;
        return self;
    }

    /// <summary>
    /// Unchecked iterator with the same single-field layout as the checked one.
    /// </summary>
    internal static unsafe std.pp* InitListUncheckedIterator(std.pp* self, std.pt* _Pnode, std.ps* _Plist)
    {
        *(long*)self = (long)_Pnode;
        return self;
    }

    /// <summary>
    /// Gets a new node from BuyNode, passing zero for both trailing arguments.
    /// </summary>
    internal static unsafe std.pt* BuyListHeadNode(std.pr* self)
    {
        return BuyNode(self, 0L, 0L);
    }

    /// <summary>
    /// Returns result exactly as passed; nothing is written into it.
    /// </summary>
    internal static unsafe std.pu* GetListNodeAllocator(std.pr* self, std.pu* result)
    {
        return result;
    }

    internal static unsafe void DeallocateListNodes(std.pu* self, std.pt* _Ptr, ulong _Count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Stores the node address as the iterator's only field.
    /// </summary>
    internal static unsafe std.pl* InitListUncheckedConstIterator(std.pl* self, std.pt* _Pnode, std.ps* _Plist)
    {
        *(long*)self = (long)_Pnode;
        return self;
    }

    /// <summary>
    /// Reads the node address back out of the iterator's first 8 bytes.
    /// </summary>
    internal static unsafe std.pt* ListIteratorNode(std.pl* self)
    {
        return (std.pt*)*(long*)self;
    }

    /// <summary>
    /// Identity: the allocator object is used directly.
    /// </summary>
    internal static unsafe std.pu* SelectListNodeAllocator(std.pu* self)
    {
        return self;
    }

    /// <summary>
    /// Single-block free, matching the one-call allocation. count is ignored.
    /// </summary>
    internal static unsafe void DeallocateListNode(std.pv* self, std.pt* _Ptr, ulong count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Allocates room for _Count nodes of 24 bytes each. A zero count allocates nothing and returns
    /// null without raising any error.
    /// </summary>
    internal static unsafe std.pt* AllocateListNodes(std.pu* self, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            // 768614336404564650 is the largest count for which _Count * 24 still fits in 64 bits
            // (768614336404564650 * 24 = 18446744073709551600). Checking first stops the multiply
            // below from wrapping into a small request.
            if (768614336404564650UL < _Count)
            {
                ThrowBadAlloc();
                return null;
            }
            // For example, 3 nodes request 72 bytes.
            memory = @new(_Count * 24UL);
            // A failed @new is reported through ThrowBadAlloc. The following return is reached
            // only if that call comes back.
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        // Returns the uninitialised block; the caller must construct node fields before reading
        // them.
        return (std.pt*)memory;
    }

    internal static unsafe std.pv* SelectListNodeTraits(std.pv* self)
    {
        return self;
    }

    /// <summary>
    /// Traits-level allocation. It follows the same zero-count, overflow-bound and failure rules as
    /// AllocateListNodes.
    /// </summary>
    internal static unsafe std.pt* AllocateListNodesFromTraits(std.pv* self, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (768614336404564650UL < _Count)
            {
                ThrowBadAlloc();
                return null;
            }
            memory = @new(_Count * 24UL);
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.pt*)memory;
    }

    /// <summary>
    /// Returns its argument unchanged, letting generic construction code pass the pointer slot
    /// through.
    /// </summary>
    internal static unsafe std.pt** ForwardListNodeSlot(std.pt** _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Empty because a node-pointer slot owns nothing.
    /// </summary>
    internal static unsafe void DestroyListNodeSlot(std.pu* self, std.pt** _Ptr)
    {
    }

    internal static unsafe byte* ForwardListByte(byte* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Empty: a byte payload needs no teardown.
    /// </summary>
    internal static unsafe void DestroyListByte(std.pu* self, byte* _Ptr)
    {
    }

    /// <summary>
    /// Copies the node pointer from value into the slot at _Ptr, but only when _Ptr is non-null.
    /// </summary>
    internal static unsafe void ConstructListNodeSlot(std.pu* self, std.pt** _Ptr, std.pt** value)
    {
        if (_Ptr != null)
        {
            *(long*)_Ptr = *(long*)value;
        }
    }

    /// <summary>
    /// Free-standing node-array allocation with the same 24-byte rules as AllocateListNodes. The
    /// hint argument is not read.
    /// </summary>
    internal static unsafe std.pt* AllocateListNodeArray(ulong _Count, std.pt* hint)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (768614336404564650UL < _Count)
            {
                ThrowBadAlloc();
                return null;
            }
            memory = @new(_Count * 24UL);
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.pt*)memory;
    }

    /// <summary>
    /// Reports the same count bound that AllocateListNodes enforces. Callers comparing against this
    /// value therefore never request a size that would overflow.
    /// </summary>
    internal static unsafe ulong ListMaxSize(std.pm* self)
    {
        return 768614336404564650UL;
    }

    /// <summary>
    /// Allocator-level copy of the 24-byte node bound.
    /// </summary>
    internal static unsafe ulong ListNodeAllocatorMaxSize(std.pu* self)
    {
        return 768614336404564650UL;
    }

    /// <summary>
    /// Traits-level copy of the same bound.
    /// </summary>
    internal static unsafe ulong ListNodeTraitsMaxSize(std.pv* _Al)
    {
        return 768614336404564650UL;
    }

    /// <summary>
    /// Same limit again, so every size query for this list agrees.
    /// </summary>
    internal static unsafe ulong ListNodeTraitsLimit(std.pv* self)
    {
        return 768614336404564650UL;
    }

    /// <summary>
    /// Pass-through forwarder for a byte argument.
    /// </summary>
    internal static unsafe byte* ForwardListByteArgument(byte* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Traits-level destroy for a pointer slot. It does nothing because nothing is owned.
    /// </summary>
    internal static unsafe void TraitsDestroyListNodeSlot(std.pv* _Al, std.pt** _Ptr)
    {
    }

    /// <summary>
    /// Traits-level destroy for a byte payload. It does nothing.
    /// </summary>
    internal static unsafe void TraitsDestroyListByte(std.pv* _Al, byte* _Ptr)
    {
    }

    /// <summary>
    /// Pass-through forwarder for a node-pointer slot argument.
    /// </summary>
    internal static unsafe std.pt** ForwardListNodeSlotArgument(std.pt** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Traits-level guarded copy of one node pointer.
    /// </summary>
    internal static unsafe void TraitsConstructListNodeSlot(std.pv* _Al, std.pt** _Ptr, std.pt** value)
    {
        if (_Ptr != null)
        {
            *(long*)_Ptr = *(long*)value;
        }
    }

    /// <summary>
    /// Copies a single byte, not 8 bytes, because this list's payload is one byte. A null _Ptr
    /// skips the write.
    /// </summary>
    internal static unsafe void ConstructListByte(std.pu* self, byte* _Ptr, byte* value)
    {
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
    }

    /// <summary>
    /// Destroy through traits is a no-op for plain pointer slots.
    /// </summary>
    internal static unsafe void DestroyListNodeSlotViaTraits(std.pv* self, std.pt** _Ptr)
    {
    }

    /// <summary>
    /// Destroy through traits is a no-op for byte payloads.
    /// </summary>
    internal static unsafe void DestroyListByteViaTraits(std.pv* self, byte* _Ptr)
    {
    }

    /// <summary>
    /// Guarded node-pointer copy reached through the traits path.
    /// </summary>
    internal static unsafe void ConstructListNodeSlotViaTraits(std.pv* self, std.pt** _Ptr, std.pt** value)
    {
        if (_Ptr != null)
        {
            *(long*)_Ptr = *(long*)value;
        }
    }

    /// <summary>
    /// Traits-level single-byte construction. It writes only when _Ptr is non-null.
    /// </summary>
    internal static unsafe void TraitsConstructListByte(std.pv* _Al, byte* _Ptr, byte* value)
    {
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
    }

    /// <summary>
    /// Same single-byte copy, reached through the traits path.
    /// </summary>
    internal static unsafe void ConstructListByteViaTraits(std.pv* self, byte* _Ptr, byte* value)
    {
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
    }

    /// <summary>
    /// Returns null for every requested type, so a lookup of a custom deleter here never finds one.
    /// </summary>
    internal static unsafe void* GetDeleter(std._Ref_count_base* self, type_info* type)
    {
        return null;
    }

    /// <summary>
    /// Placement delete frees nothing, because the memory belongs to whoever supplied place.
    /// </summary>
    internal static unsafe void PlacementDelete(void* memory, void* place)
    {
    }

    /// <summary>
    /// Returns memory to GDI+'s own heap. Blocks from GdiplusNew must come back here rather than
    /// through delete.
    /// </summary>
    internal static unsafe void GdiplusDelete(void* in_pVoid)
    {
        GdipFree(in_pVoid);
    }

    /// <summary>
    /// Allocates from GDI+'s heap so the matching free is GdipFree.
    /// </summary>
    internal static unsafe void* GdiplusNew(ulong in_size)
    {
        return GdipAlloc(in_size);
    }

    /// <summary>
    /// Array form releases through the same GdipFree call as the single-object form.
    /// </summary>
    internal static unsafe void GdiplusDeleteArray(void* in_pVoid)
    {
        GdipFree(in_pVoid);
    }

    /// <summary>
    /// Allocates 24 bytes from the GDI+ heap and constructs a Bitmap in place from the stream. If
    /// the allocation yields null, no construction runs and the method returns null. If
    /// ConstructBitmap throws, the finally block hands the raw block to the unwind helper with
    /// GdiplusDelete, so the memory goes back to GDI+ before the exception leaves.
    /// </summary>
    internal static unsafe Gdiplus.Bitmap* CreateBitmapFromStream(IStream* stream, int useEmbeddedColorManagement)
    {
        Gdiplus.Bitmap* bitmap = (Gdiplus.Bitmap*)GdipAlloc(24UL);
        bool constructed = false;
        Gdiplus.Bitmap* result;
        try
        {
            result = bitmap != null ? ConstructBitmap(bitmap, stream, useEmbeddedColorManagement) : null;
            // Set only after construction returns, so the cleanup branch runs solely when an
            // exception escaped the constructor.
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                // Frees only the raw allocation, with no destructor call, since construction never
                // completed.
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&GdiplusDelete), (void*)bitmap);
            }
        }
        return result;
    }

    /// <summary>
    /// Forwards the key and its new state to ezw on the manager, then calls ezo on the same
    /// manager. ezo therefore always runs after the state passed in has been handed over.
    /// </summary>
    internal static unsafe void SetKeyPressed(KeyboardManager* self, int cbmKey, bool pressed)
    {
        ezw(self, cbmKey, pressed);
        ezo(self);
    }

    /// <summary>
    /// Treats self as the tree type std.er and inserts *_Val through hgm, with false and dkg as the
    /// fixed extra arguments. The outcome is written into the caller-supplied result, which is
    /// returned.
    /// </summary>
    internal static unsafe std.eq* InsertKeyCode(std.ep* self, std.eq* result, int* _Val)
    {
        hgm((std.er*)self, result, false, _Val, dkg);
        return result;
    }

    /// <summary>
    /// Copies the tree's first field, its head node address, into the iterator and returns it.
    /// </summary>
    internal static unsafe std.dx* GetKeyCodeTreeEnd(std.er* self, std.dx* result)
    {
        *(long*)result = *(long*)self;
        return result;
    }

    /// <summary>
    /// Releases the container's contents through the matching Tidy overload.
    /// </summary>
    internal static unsafe void DestroyLayerTransformGroups(std.mi* self)
    {
        Tidy(self);
    }

    /// <summary>
    /// Deletes the node stored in the map's first field; the map object itself stays.
    /// </summary>
    internal static unsafe void FreeMapHead(std.rg* self)
    {
        delete(*(long*)self);
    }

    /// <summary>
    /// Set counterpart of FreeMapHead: it deletes the node in the first field.
    /// </summary>
    internal static unsafe void FreeSetHead(std.rh* self)
    {
        delete(*(long*)self);
    }

    /// <summary>
    /// The end iterator wraps the node address held in the screen list's first field.
    /// </summary>
    internal static unsafe std.ri* ScreenListEnd(std.re* self, std.ri* result)
    {
        *(long*)result = *(long*)self;
        return result;
    }

    /// <summary>
    /// Const end iterator, built from the same first-field address.
    /// </summary>
    internal static unsafe std.rj* ScreenListConstEnd(std.re* self, std.rj* result)
    {
        *(long*)result = *(long*)self;
        return result;
    }

    /// <summary>
    /// Releases the screen list's contents through Tidy.
    /// </summary>
    internal static unsafe void TidyScreenList(std.re* self)
    {
        Tidy(self);
    }

    /// <summary>
    /// Identity accessor for the screen list's storage.
    /// </summary>
    internal static unsafe std.rk* GetScreenListStorage(std.rk* self)
    {
        return self;
    }

    /// <summary>
    /// Deletes the node whose address sits in the first field of self.
    /// </summary>
    internal static unsafe void FreeScreenListHead(std.rm* self)
    {
        delete(*(long*)self);
    }

    /// <summary>
    /// The next link is at offset 0, so the node address is also the address of its next slot.
    /// </summary>
    internal static unsafe std.rl** ScreenNodeNextSlot(std.rl* _Pnode)
    {
        return (std.rl**)_Pnode;
    }

    /// <summary>
    /// The end iterator for the layer list is built from the list's first field.
    /// </summary>
    internal static unsafe std.ro* LayerListEnd(std.rf* self, std.ro* result)
    {
        *(long*)result = *(long*)self;
        return result;
    }

    /// <summary>
    /// Const end iterator built the same way.
    /// </summary>
    internal static unsafe std.rp* LayerListConstEnd(std.rf* self, std.rp* result)
    {
        *(long*)result = *(long*)self;
        return result;
    }

    /// <summary>
    /// Releases the layer list's contents through Tidy.
    /// </summary>
    internal static unsafe void TidyLayerList(std.rf* self)
    {
        Tidy(self);
    }

    /// <summary>
    /// Identity accessor for the layer list's storage.
    /// </summary>
    internal static unsafe std.rq* GetLayerListStorage(std.rq* self)
    {
        return self;
    }

    /// <summary>
    /// Deletes the node addressed by the first field of self.
    /// </summary>
    internal static unsafe void FreeLayerListHead(std.rs* self)
    {
        delete(*(long*)self);
    }

    /// <summary>
    /// The next link sits at offset 0 of a layer node.
    /// </summary>
    internal static unsafe std.rr** LayerNodeNextSlot(std.rr* _Pnode)
    {
        return (std.rr**)_Pnode;
    }

    /// <summary>
    /// Same insertion as InsertKeyCode, but it takes the tree type directly, so no cast is needed.
    /// </summary>
    internal static unsafe std.eq* InsertKeyCodeIntoTree(std.er* self, std.eq* result, int* _Val)
    {
        hgm(self, result, false, _Val, dkg);
        return result;
    }

    /// <summary>
    /// Copies the tree's first field into the iterator. It yields the same value as
    /// GetKeyCodeTreeEnd.
    /// </summary>
    internal static unsafe std.dx* GetKeyCodeTreeHead(std.er* self, std.dx* result)
    {
        *(long*)result = *(long*)self;
        return result;
    }

    /// <summary>
    /// Wraps the node returned by FindNode for *_Keyval in the iterator, so whatever that call
    /// returns for a missing key is what the caller sees.
    /// </summary>
    internal static unsafe std.dx* FindKeyCode(std.er* self, std.dx* result, int* _Keyval)
    {
        *(long*)result = (long)FindNode(self, _Keyval);
        return result;
    }

    /// <summary>
    /// Wraps the node from LowerBoundNode for *_Keyval in the caller's iterator.
    /// </summary>
    internal static unsafe std.dx* LowerBoundKeyCode(std.er* self, std.dx* result, int* _Keyval)
    {
        *(long*)result = (long)LowerBoundNode(self, _Keyval);
        return result;
    }

    /// <summary>
    /// A screen node's payload starts 16 bytes in. With 32-byte nodes, that leaves 16 bytes for the
    /// shared pointer stored there.
    /// </summary>
    internal static unsafe std.en* ScreenIteratorValue(std.ri* self)
    {
        return (std.en*)(*(long*)self + 16L);
    }

    /// <summary>
    /// Same 16-byte payload offset for layer nodes.
    /// </summary>
    internal static unsafe std.em* LayerIteratorValue(std.ro* self)
    {
        return (std.em*)(*(long*)self + 16L);
    }

    /// <summary>
    /// Frees a single screen node; self is not read.
    /// </summary>
    internal static unsafe void FreeScreenNode(std.rm* self, std.rl* _Pnode)
    {
        delete((void*)_Pnode);
    }

    /// <summary>
    /// Returns result unchanged without writing to it.
    /// </summary>
    internal static unsafe std.ru* GetScreenNodeAllocator(std.rm* self, std.ru* result)
    {
        return result;
    }

    /// <summary>
    /// One delete frees the whole block whatever _Count is.
    /// </summary>
    internal static unsafe void DeallocateScreenNodes(std.ru* self, std.rl* _Ptr, ulong _Count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Frees a single layer node.
    /// </summary>
    internal static unsafe void FreeLayerNode(std.rs* self, std.rr* _Pnode)
    {
        delete((void*)_Pnode);
    }

    /// <summary>
    /// Returns result unchanged without writing to it.
    /// </summary>
    internal static unsafe std.rv* GetLayerNodeAllocator(std.rs* self, std.rv* result)
    {
        return result;
    }

    /// <summary>
    /// Single-block free matching AllocateLayerNodes.
    /// </summary>
    internal static unsafe void DeallocateLayerNodes(std.rv* self, std.rr* _Ptr, ulong _Count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Only the node address is stored; the list pointer is dropped.
    /// </summary>
    internal static unsafe std.ri* InitScreenIterator(std.ri* self, std.rl* _Pnode, std.rn* _Plist)
    {
        *(long*)self = (long)_Pnode;
        return self;
    }

    /// <summary>
    /// Reads the node address from the iterator and offsets it by 16 to reach the payload.
    /// </summary>
    internal static unsafe std.en* ScreenConstIteratorValue(std.ra* self)
    {
        return (std.en*)(*(long*)self + 16L);
    }

    /// <summary>
    /// Const iterator holding just the node address.
    /// </summary>
    internal static unsafe std.rj* InitScreenConstIterator(std.rj* self, std.rl* _Pnode, std.rn* _Plist)
    {
        *(long*)self = (long)_Pnode;
        return self;
    }

    /// <summary>
    /// Layer iterator built the same way as the screen one.
    /// </summary>
    internal static unsafe std.ro* InitLayerIterator(std.ro* self, std.rr* _Pnode, std.rt* _Plist)
    {
        *(long*)self = (long)_Pnode;
        return self;
    }

    /// <summary>
    /// Node address plus 16 gives the layer payload.
    /// </summary>
    internal static unsafe std.em* LayerConstIteratorValue(std.rc* self)
    {
        return (std.em*)(*(long*)self + 16L);
    }

    /// <summary>
    /// Const layer iterator holding just the node address.
    /// </summary>
    internal static unsafe std.rp* InitLayerConstIterator(std.rp* self, std.rr* _Pnode, std.rt* _Plist)
    {
        *(long*)self = (long)_Pnode;
        return self;
    }

    /// <summary>
    /// Gets a new screen node from BuyNode, with zero for both trailing arguments.
    /// </summary>
    internal static unsafe std.rl* BuyScreenHeadNode(std.rm* self)
    {
        return BuyNode(self, 0L, 0L);
    }

    /// <summary>
    /// Identity: the allocator is used as is.
    /// </summary>
    internal static unsafe std.ru* SelectScreenNodeAllocator(std.ru* self)
    {
        return self;
    }

    /// <summary>
    /// Frees one block; count is ignored.
    /// </summary>
    internal static unsafe void DeallocateScreenNode(std.rw* self, std.rl* _Ptr, ulong count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Gets a new layer node from BuyNode, with both trailing arguments zero.
    /// </summary>
    internal static unsafe std.rr* BuyLayerHeadNode(std.rs* self)
    {
        return BuyNode(self, 0L, 0L);
    }

    /// <summary>
    /// Identity: the allocator is used as is.
    /// </summary>
    internal static unsafe std.rv* SelectLayerNodeAllocator(std.rv* self)
    {
        return self;
    }

    /// <summary>
    /// Frees one block; count is ignored.
    /// </summary>
    internal static unsafe void DeallocateLayerNode(std.rx* self, std.rr* _Ptr, ulong count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Unchecked const iterator holding just the node address.
    /// </summary>
    internal static unsafe std.ra* InitScreenUncheckedConstIterator(std.ra* self, std.rl* _Pnode, std.rn* _Plist)
    {
        *(long*)self = (long)_Pnode;
        return self;
    }

    /// <summary>
    /// Unchecked iterator holding just the node address.
    /// </summary>
    internal static unsafe std.qz* InitScreenUncheckedIterator(std.qz* self, std.rl* _Pnode, std.rn* _Plist)
    {
        *(long*)self = (long)_Pnode;
        return self;
    }

    /// <summary>
    /// Reads the node address back from the iterator.
    /// </summary>
    internal static unsafe std.rl* ScreenIteratorNode(std.qz* self)
    {
        return (std.rl*)*(long*)self;
    }

    /// <summary>
    /// Unchecked const layer iterator built the same way.
    /// </summary>
    internal static unsafe std.rc* InitLayerUncheckedConstIterator(std.rc* self, std.rr* _Pnode, std.rt* _Plist)
    {
        *(long*)self = (long)_Pnode;
        return self;
    }

    /// <summary>
    /// Unchecked layer iterator built the same way.
    /// </summary>
    internal static unsafe std.rb* InitLayerUncheckedIterator(std.rb* self, std.rr* _Pnode, std.rt* _Plist)
    {
        *(long*)self = (long)_Pnode;
        return self;
    }

    /// <summary>
    /// Reads the layer node address back from the iterator.
    /// </summary>
    internal static unsafe std.rr* LayerIteratorNode(std.rb* self)
    {
        return (std.rr*)*(long*)self;
    }

    /// <summary>
    /// Identity selection of the traits object.
    /// </summary>
    internal static unsafe std.rw* SelectScreenNodeTraits(std.rw* self)
    {
        return self;
    }

    /// <summary>
    /// Identity selection of the traits object.
    /// </summary>
    internal static unsafe std.rx* SelectLayerNodeTraits(std.rx* self)
    {
        return self;
    }

    /// <summary>
    /// Allocates _Count screen nodes of 32 bytes each. 576460752303423487 (2^59 - 1) is the largest
    /// count whose byte size fits in 64 bits: 576460752303423487 * 32 = 18446744073709551584. A
    /// zero count returns null without error.
    /// </summary>
    internal static unsafe std.rl* AllocateScreenNodes(std.ru* self, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (576460752303423487UL < _Count)
            {
                ThrowBadAlloc();
                return null;
            }
            // For example, 4 nodes request 128 bytes.
            memory = @new(_Count * 32UL);
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.rl*)memory;
    }

    /// <summary>
    /// Layer nodes use the same 32-byte size, bound and zero-count rule as screen nodes.
    /// </summary>
    internal static unsafe std.rr* AllocateLayerNodes(std.rv* self, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (576460752303423487UL < _Count)
            {
                ThrowBadAlloc();
                return null;
            }
            memory = @new(_Count * 32UL);
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.rr*)memory;
    }

    /// <summary>
    /// Traits-level screen node allocation with identical rules to AllocateScreenNodes.
    /// </summary>
    internal static unsafe std.rl* AllocateScreenNodesFromTraits(std.rw* self, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (576460752303423487UL < _Count)
            {
                ThrowBadAlloc();
                return null;
            }
            memory = @new(_Count * 32UL);
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.rl*)memory;
    }

    /// <summary>
    /// Traits-level layer node allocation with identical rules to AllocateLayerNodes.
    /// </summary>
    internal static unsafe std.rr* AllocateLayerNodesFromTraits(std.rx* self, ulong _Count)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (576460752303423487UL < _Count)
            {
                ThrowBadAlloc();
                return null;
            }
            memory = @new(_Count * 32UL);
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.rr*)memory;
    }

    /// <summary>
    /// Formats the argument list into _Dest, treating it as room for 256 wide characters, so the
    /// destination must be at least that large. Returns the number of characters written, or a
    /// negative value on failure.
    /// </summary>
    internal static unsafe int FormatWideText(a.ry* _Dest, char* _Format, sbyte* _Args)
    {
        return vswprintf_s((char*)_Dest, 256UL, _Format, _Args);
    }

    /// <summary>
    /// Compares only the first 8 bytes of each shared pointer. Any second field is ignored, so
    /// equality depends solely on that first value.
    /// </summary>
    internal static unsafe bool ScreenPointersEqual(std.en* _Left, std.en* _Right)
    {
        return *(long*)_Left == *(long*)_Right;
    }

    /// <summary>
    /// _Right is never read: the check is simply whether the first 8 bytes are zero.
    /// </summary>
    internal static unsafe bool ScreenPointerNotNull(std.en* _Left, void* _Right)
    {
        return *(long*)_Left != 0L;
    }

    /// <summary>
    /// Layer counterpart of ScreenPointersEqual, comparing the first 8 bytes only.
    /// </summary>
    internal static unsafe bool LayerPointersEqual(std.em* _Left, std.em* _Right)
    {
        return *(long*)_Left == *(long*)_Right;
    }

    /// <summary>
    /// Tests the first 8 bytes against zero; _Right is never read.
    /// </summary>
    internal static unsafe bool LayerPointerNotNull(std.em* _Left, void* _Right)
    {
        return *(long*)_Left != 0L;
    }

    /// <summary>
    /// Appends _Source to _Dest, treating the buffer as 260 bytes. Returns zero on success and a
    /// nonzero error code otherwise.
    /// </summary>
    internal static unsafe int AppendText(a.rz* _Dest, sbyte* _Source)
    {
        return strcat_s((sbyte*)_Dest, 260UL, _Source);
    }

    /// <summary>
    /// Pass-through forwarder for a screen node slot.
    /// </summary>
    internal static unsafe std.rl** ForwardScreenNodeSlot(std.rl** _Val)
    {
        return _Val;
    }

    /// <summary>
    /// No-op: a pointer slot owns nothing.
    /// </summary>
    internal static unsafe void DestroyScreenNodeSlot(std.ru* self, std.rl** _Ptr)
    {
    }

    internal static unsafe std.en* ForwardScreenPointer(std.en* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Pass-through forwarder for a layer node slot.
    /// </summary>
    internal static unsafe std.rr** ForwardLayerNodeSlot(std.rr** _Val)
    {
        return _Val;
    }

    /// <summary>
    /// No-op: a pointer slot owns nothing.
    /// </summary>
    internal static unsafe void DestroyLayerNodeSlot(std.rv* self, std.rr** _Ptr)
    {
    }

    internal static unsafe std.em* ForwardLayerPointer(std.em* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Swaps the two pointer values through a temporary. No count is incremented or decremented, so
    /// ownership simply trades places.
    /// </summary>
    internal static unsafe void SwapRefCounts(std._Ref_count_base** _Left, std._Ref_count_base** _Right)
    {
        std._Ref_count_base* held = (std._Ref_count_base*)*(long*)_Left;
        *(long*)_Left = *(long*)_Right;
        *(long*)_Right = (long)held;
    }

    /// <summary>
    /// Swaps two buffer pointers; neither buffer is touched.
    /// </summary>
    internal static unsafe void SwapScreenTextureBuffers(ScreenTextureBuffer** _Left, ScreenTextureBuffer** _Right)
    {
        ScreenTextureBuffer* held = (ScreenTextureBuffer*)*(long*)_Left;
        *(long*)_Left = *(long*)_Right;
        *(long*)_Right = (long)held;
    }

    /// <summary>
    /// Swaps two buffer pointers; neither buffer is touched.
    /// </summary>
    internal static unsafe void SwapLayerTextureBuffers(LayerTextureBuffer** _Left, LayerTextureBuffer** _Right)
    {
        LayerTextureBuffer* held = (LayerTextureBuffer*)*(long*)_Left;
        *(long*)_Left = *(long*)_Right;
        *(long*)_Right = (long)held;
    }

    /// <summary>
    /// Guarded copy of one screen node pointer.
    /// </summary>
    internal static unsafe void ConstructScreenNodeSlot(std.ru* self, std.rl** _Ptr, std.rl** value)
    {
        if (_Ptr != null)
        {
            *(long*)_Ptr = *(long*)value;
        }
    }

    /// <summary>
    /// Guarded copy of one layer node pointer.
    /// </summary>
    internal static unsafe void ConstructLayerNodeSlot(std.rv* self, std.rr** _Ptr, std.rr** value)
    {
        if (_Ptr != null)
        {
            *(long*)_Ptr = *(long*)value;
        }
    }

    /// <summary>
    /// Screen node array allocation with the 32-byte rules. The hint argument is not read.
    /// </summary>
    internal static unsafe std.rl* AllocateScreenNodeArray(ulong _Count, std.rl* hint)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (576460752303423487UL < _Count)
            {
                ThrowBadAlloc();
                return null;
            }
            memory = @new(_Count * 32UL);
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.rl*)memory;
    }

    /// <summary>
    /// Layer node array allocation with the 32-byte rules. The hint argument is not read.
    /// </summary>
    internal static unsafe std.rr* AllocateLayerNodeArray(ulong _Count, std.rr* hint)
    {
        void* memory = null;
        if (_Count != 0UL)
        {
            if (576460752303423487UL < _Count)
            {
                ThrowBadAlloc();
                return null;
            }
            memory = @new(_Count * 32UL);
            if (memory == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (std.rr*)memory;
    }

    /// <summary>
    /// Routes assignment through AssignShared on the shared-pointer view, so ownership handling
    /// stays in one place. Returns self for chaining.
    /// </summary>
    internal static unsafe std.en* AssignScreenPointer(std.en* self, std.en* _Right)
    {
        AssignShared((std.gj*)self, (std.gj*)_Right);
        return self;
    }

    /// <summary>
    /// Layer counterpart, using the std.gk view.
    /// </summary>
    internal static unsafe std.em* AssignLayerPointer(std.em* self, std.em* _Right)
    {
        AssignShared((std.gk*)self, (std.gk*)_Right);
        return self;
    }

    /// <summary>
    /// Runs the destructor, then frees self only when bit 0 of flags is set. Flags 0 tears down in
    /// place, and flags 1 tears down and deletes. The returned address is self either way.
    /// </summary>
    internal static unsafe void* DeleteScreenTextureBuffer(ScreenTextureBuffer* self, uint flags)
    {
        DestroyScreenTextureBuffer(self);
        if ((flags & 1U) != 0U)
        {
            delete((void*)self);
        }
        return (void*)self;
    }

    /// <summary>
    /// Same flag rule as DeleteScreenTextureBuffer: bit 0 decides whether the memory is released
    /// after destruction.
    /// </summary>
    internal static unsafe void* DeleteLayerTextureBuffer(LayerTextureBuffer* self, uint flags)
    {
        DestroyLayerTextureBuffer(self);
        if ((flags & 1U) != 0U)
        {
            delete((void*)self);
        }
        return (void*)self;
    }

    /// <summary>
    /// Reports the same 32-byte bound that the screen node allocators enforce.
    /// </summary>
    internal static unsafe ulong ScreenListMaxSize(std.re* self)
    {
        return 576460752303423487UL;
    }

    /// <summary>
    /// Reports the same 32-byte bound for the layer list.
    /// </summary>
    internal static unsafe ulong LayerListMaxSize(std.rf* self)
    {
        return 576460752303423487UL;
    }

    /// <summary>
    /// Allocator-level copy of the 32-byte node bound.
    /// </summary>
    internal static unsafe ulong ScreenNodeAllocatorMaxSize(std.ru* self)
    {
        return 576460752303423487UL;
    }

    /// <summary>
    /// Allocator-level copy of the 32-byte node bound.
    /// </summary>
    internal static unsafe ulong LayerNodeAllocatorMaxSize(std.rv* self)
    {
        return 576460752303423487UL;
    }

    /// <summary>
    /// Traits-level copy of the 32-byte node bound.
    /// </summary>
    internal static unsafe ulong ScreenNodeTraitsMaxSize(std.rw* _Al)
    {
        return 576460752303423487UL;
    }

    /// <summary>
    /// Traits-level copy of the 32-byte node bound.
    /// </summary>
    internal static unsafe ulong LayerNodeTraitsMaxSize(std.rx* _Al)
    {
        return 576460752303423487UL;
    }

    /// <summary>
    /// Limit query that returns the same bound as the size queries.
    /// </summary>
    internal static unsafe ulong ScreenNodeTraitsLimit(std.rw* self)
    {
        return 576460752303423487UL;
    }

    /// <summary>
    /// Limit query that returns the same bound as the size queries.
    /// </summary>
    internal static unsafe ulong LayerNodeTraitsLimit(std.rx* self)
    {
        return 576460752303423487UL;
    }

    /// <summary>
    /// Pass-through forwarder.
    /// </summary>
    internal static unsafe RenderWindow** ForwardRenderWindow(RenderWindow** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Pass-through forwarder.
    /// </summary>
    internal static unsafe ScreenTextureManager** ForwardScreenTextureManager(ScreenTextureManager** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Pass-through forwarder.
    /// </summary>
    internal static unsafe LayerTextureManager** ForwardLayerTextureManager(LayerTextureManager** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Pass-through forwarder.
    /// </summary>
    internal static unsafe std.en* ForwardScreenPointerArgument(std.en* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Pass-through forwarder.
    /// </summary>
    internal static unsafe std.em* ForwardLayerPointerArgument(std.em* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// No-op destroy for a screen node slot.
    /// </summary>
    internal static unsafe void TraitsDestroyScreenNodeSlot(std.rw* _Al, std.rl** _Ptr)
    {
    }

    /// <summary>
    /// No-op destroy for a layer node slot.
    /// </summary>
    internal static unsafe void TraitsDestroyLayerNodeSlot(std.rx* _Al, std.rr** _Ptr)
    {
    }

    /// <summary>
    /// Pass-through forwarder for a count pointer.
    /// </summary>
    internal static unsafe std._Ref_count_base** ForwardRefCount(std._Ref_count_base** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Pass-through forwarder for a buffer pointer.
    /// </summary>
    internal static unsafe ScreenTextureBuffer** ForwardScreenTextureBuffer(ScreenTextureBuffer** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Pass-through forwarder for a buffer pointer.
    /// </summary>
    internal static unsafe LayerTextureBuffer** ForwardLayerTextureBuffer(LayerTextureBuffer** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Pass-through forwarder for a screen node slot.
    /// </summary>
    internal static unsafe std.rl** ForwardScreenNodeSlotArgument(std.rl** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Traits-level guarded screen node pointer copy.
    /// </summary>
    internal static unsafe void TraitsConstructScreenNodeSlot(std.rw* _Al, std.rl** _Ptr, std.rl** value)
    {
        if (_Ptr != null)
        {
            *(long*)_Ptr = *(long*)value;
        }
    }

    /// <summary>
    /// Pass-through forwarder for a layer node slot.
    /// </summary>
    internal static unsafe std.rr** ForwardLayerNodeSlotArgument(std.rr** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Traits-level guarded layer node pointer copy.
    /// </summary>
    internal static unsafe void TraitsConstructLayerNodeSlot(std.rx* _Al, std.rr** _Ptr, std.rr** value)
    {
        if (_Ptr != null)
        {
            *(long*)_Ptr = *(long*)value;
        }
    }

    /// <summary>
    /// Returns the same address; no bytes move, and the caller decides what happens to the source.
    /// </summary>
    internal static unsafe std.en* MoveScreenPointer(std.en* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Returns the same address, like MoveScreenPointer.
    /// </summary>
    internal static unsafe std.em* MoveLayerPointer(std.em* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Returns the same address.
    /// </summary>
    internal static unsafe std.gj* MoveScreenSharedPointer(std.gj* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Returns the same address.
    /// </summary>
    internal static unsafe std.gk* MoveLayerSharedPointer(std.gk* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// No-op destroy reached through traits.
    /// </summary>
    internal static unsafe void DestroyScreenNodeSlotViaTraits(std.rw* self, std.rl** _Ptr)
    {
    }

    /// <summary>
    /// No-op destroy reached through traits.
    /// </summary>
    internal static unsafe void DestroyLayerNodeSlotViaTraits(std.rx* self, std.rr** _Ptr)
    {
    }

    /// <summary>
    /// Builds a tree node holding *_Val through BuyNode on the std.ia view. The nil argument is not
    /// read.
    /// </summary>
    internal static unsafe std.fk* BuyKeyCodeNode(std.er* self, std._Nil nil, int* _Val)
    {
        return BuyNode((std.ia*)self, _Val);
    }

    /// <summary>
    /// Guarded screen node pointer copy reached through traits.
    /// </summary>
    internal static unsafe void ConstructScreenNodeSlotViaTraits(std.rw* self, std.rl** _Ptr, std.rl** value)
    {
        if (_Ptr != null)
        {
            *(long*)_Ptr = *(long*)value;
        }
    }

    /// <summary>
    /// Guarded layer node pointer copy reached through traits.
    /// </summary>
    internal static unsafe void ConstructLayerNodeSlotViaTraits(std.rx* self, std.rr** _Ptr, std.rr** value)
    {
        if (_Ptr != null)
        {
            *(long*)_Ptr = *(long*)value;
        }
    }

    /// <summary>
    /// Copies one int key code into the slot, but only when _Ptr is non-null.
    /// </summary>
    internal static unsafe void ConstructKeyCode(std.hb* self, int* _Ptr, int* value)
    {
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
    }

    /// <summary>
    /// Traits-level form of the same guarded int copy.
    /// </summary>
    internal static unsafe void TraitsConstructKeyCode(std.hg* _Al, int* _Ptr, int* value)
    {
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
    }

    /// <summary>
    /// Guarded int copy reached through the traits path.
    /// </summary>
    internal static unsafe void ConstructKeyCodeViaTraits(std.hg* self, int* _Ptr, int* value)
    {
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
    }

    /// <summary>
    /// Forwards to sinf, so the computation stays in single precision.
    /// </summary>
    internal static unsafe float sin(float _X)
    {
        return sinf(_X);
    }

    /// <summary>
    /// Widening float to double is exact, and the absolute value narrows back without loss, so the
    /// result matches a float-only absolute value.
    /// </summary>
    internal static float fabsf(float _X)
    {
        return (float)System.Math.Abs((double)_X);
    }

    /// <summary>
    /// Offset 0 with count ulong.MaxValue selects all of _Right.
    /// </summary>
    internal static unsafe std.cm* AssignString(std.cm* self, std.cm* _Right)
    {
        return AssignString(self, _Right, 0UL, ulong.MaxValue);
    }

    /// <summary>
    /// Skips the call when both point to the same string, so self-assignment leaves the content
    /// unchanged.
    /// </summary>
    internal static unsafe std.cm* CopyAssignString(std.cm* self, std.cm* _Right)
    {
        if (self != _Right)
        {
            AssignString(self, _Right, 0UL, ulong.MaxValue);
        }
        return self;
    }

    /// <summary>
    /// Writes the value's bits through an int view. 0xFFFFFFFF is stored as -1 and still reads back
    /// as 4294967295 through the uint counter.
    /// </summary>
    internal static unsafe void StoreCounter(uint* _Counter, uint _Value)
    {
        *(int*)_Counter = (int)_Value;
    }

    /// <summary>
    /// Copies text into unmanaged memory as null-terminated UTF-16 and keeps the address in the
    /// wrapper's first 8 bytes. The block lives until FreeAutoWideString runs on this wrapper. A
    /// null text gives address zero, which the free step skips.
    /// </summary>
    internal static unsafe YACERuntime.AutoWideString* InitAutoWideString(YACERuntime.AutoWideString* self, string text)
    {
        System.IntPtr buffer = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(text);
        nint address = (nint)buffer;
        *(long*)self = address;
        return self;
    }

    internal static unsafe void FreeAutoWideString(YACERuntime.AutoWideString* self)
    {
        ulong address = (ulong)(*(long*)self);
        // Zero means nothing was allocated, so FreeHGlobal is called only for a real block.
        if (address != 0UL)
        {
            System.IntPtr buffer = new System.IntPtr((long)address);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
        }
    }

    /// <summary>
    /// The returned pointer is usable only between InitAutoWideString and FreeAutoWideString on the
    /// same wrapper.
    /// </summary>
    internal static unsafe char* GetAutoWideString(YACERuntime.AutoWideString* self)
    {
        return (char*)*(long*)self;
    }

    /// <summary>
    /// Forwards to the CRT _hypot, which computes the length of the vector (x, y).
    /// </summary>
    internal static double hypot(double x, double y)
    {
        return _hypot(x, y);
    }

    /// <summary>
    /// Delegates the copy to __ExceptionPtrCopy and returns self for chaining.
    /// </summary>
    internal static unsafe std.exception_ptr* CopyExceptionPtr(std.exception_ptr* self, std.exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy((void*)self, (void*)_Rhs);
        return self;
    }

    /// <summary>
    /// With a non-null parent, copies the parent's first field into the iterator. A null parent
    /// leaves the iterator as it was.
    /// </summary>
    internal static unsafe void AdoptContainer(std._Iterator_base12* self, std._Container_base12* _Parent)
    {
        if (_Parent != null)
        {
            *(long*)self = *(long*)_Parent;
        }
    }

    /// <summary>
    /// Returns self unchanged; other is never read.
    /// </summary>
    internal static unsafe std.to* AssignEmpty(std.to* self, std.to* other)
    {
        return self;
    }

    /// <summary>
    /// Teardown casts to the base exception and runs DestroyException.
    /// </summary>
    internal static unsafe void DestroyRuntimeError(std.runtime_error* self)
    {
        DestroyException((std.exception*)self);
    }

    /// <summary>
    /// Categories match only when both pointers address the same object.
    /// </summary>
    internal static unsafe bool SameErrorCategory(std.error_category* self, std.error_category* _Right)
    {
        return self == _Right;
    }

    /// <summary>
    /// The code value is the first int of the error_code object.
    /// </summary>
    internal static unsafe int GetErrorCodeValue(std.error_code* self)
    {
        return *(int*)self;
    }

    /// <summary>
    /// The condition value is the first int of the error_condition object.
    /// </summary>
    internal static unsafe int GetErrorConditionValue(std.error_condition* self)
    {
        return *(int*)self;
    }

    /// <summary>
    /// Casts to the base exception and runs DestroyException.
    /// </summary>
    internal static unsafe void DestroySystemErrorBase(std._System_error* self)
    {
        DestroyException((std.exception*)self);
    }

    /// <summary>
    /// Casts to the base exception and runs DestroyException.
    /// </summary>
    internal static unsafe void DestroySystemError(std.system_error* self)
    {
        DestroyException((std.exception*)self);
    }

    /// <summary>
    /// Casts to the base exception and runs DestroyException.
    /// </summary>
    internal static unsafe void DestroyIosFailure(std.ios_base.failure* self)
    {
        DestroyException((std.exception*)self);
    }
}
