internal unsafe partial class Module1
{
    internal static void ghi(std.ia* s)
    {
        delete(*(void**)s);
    }

    internal static void ghj(std.li* s)
    {
        delete(*(void**)s);
    }

    internal static std.lj* ghm(std.lj* s)
    {
        return s;
    }

    internal static void ghn(std.ha* s)
    {
        delete(*(void**)s);
    }

    internal static std.fn* gho(std.fn* s)
    {
        return s;
    }

    internal static void ghp(std.eu* s)
    {
        fdp(s);
    }

    internal static std.lk* ghr(std.lk* s)
    {
        return s;
    }

    internal static void ghs(std.gs* s)
    {
        delete(*(void**)s);
    }

    internal static std.ll* ght(std.ex* s, std.ll* t)
    {
        *(long*)t = *(long*)s;
        return t;
    }

    internal static void ghu(std.ex* s)
    {
        ggx(s);
    }

    internal static std.lm* ghx(std.lm* s)
    {
        return s;
    }

    internal static void ghy(std.ln* s)
    {
        delete(*(void**)s);
    }

    internal static std.le* gib(std.ld* s, std.le* t, std.eo* _Keyval)
    {
        *(void**)t = giy(s, _Keyval);
        return t;
    }

    internal static bool gie(std.lo* s, std.eo* _Left, std.eo* _Right)
    {
        return glr(_Left, _Right);
    }

    internal static std.lo* gif(std.lh* s, std.lo* t)
    {
        return t;
    }

    internal static std.lp* gig(std.lp* s)
    {
        return s;
    }

    internal static void gih(std.lr* s)
    {
        delete(*(void**)s);
    }

    internal static std.le* gii(std.le* s, std.lq* _Pnode, std.ls* _Plist)
    {
        *(std.lq**)s = _Pnode;
        return s;
    }

    internal static std.lf* gij(std.le* s)
    {
        return (std.lf*)(*(byte**)s + 32);
    }

    internal static bool gik(std.la* s, std.la* _Right)
    {
        return *(long*)s == *(long*)_Right;
    }

    internal static std.lq* gil(std.lt* s)
    {
        return *(std.lq**)s;
    }

    internal static std.lf* gin(std.lf* _Val)
    {
        return _Val;
    }

    internal static void gip(std.ha* s, std.fk* _Pnode)
    {
        delete(_Pnode);
    }

    internal static void gir(std.gs* s, std.ft* _Pnode)
    {
        delete(_Pnode);
    }

    internal static void git(std.ln* s, std.fw* _Pnode)
    {
        delete(_Pnode);
    }

    internal static std.lv* giu(std.ln* s, std.lv* t)
    {
        return t;
    }

    internal static void giv(std.lv* s, std.fw* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static std.eo* giz(std.ld* s, std.lf* _Val)
    {
        return (std.eo*)_Val;
    }

    internal static void gjb(std.lr* s, std.lq* _Pnode)
    {
        delete(_Pnode);
    }

    internal static std.la* gjd(std.la* s, std.lq* _Pnode, std.ls* _Plist)
    {
        *(std.lq**)s = _Pnode;
        return s;
    }

    internal static std.lf* gje(std.la* s)
    {
        return (std.lf*)(*(byte**)s + 32);
    }

    internal static std.ll* gjf(std.ll* s, std.fw* _Pnode, std.fv* _Plist)
    {
        *(std.fw**)s = _Pnode;
        return s;
    }

    internal static std.ft* gjh(std.gs* s)
    {
        return frs(s, 0L, 0L);
    }

    internal static std.fw* gjj(std.ln* s)
    {
        return gka(s, 0L, 0L);
    }

    internal static std.lv* gjk(std.lv* s)
    {
        return s;
    }

    internal static void gjl(std.lw* s, std.fw* _Ptr, ulong __unnamed001)
    {
        delete(_Ptr);
    }

    internal static std.lq** gjo(std.ld* s)
    {
        return *(std.lq***)s;
    }

    internal static std.lq** gjp(std.ld* s)
    {
        return (std.lq**)(*(byte**)s + 8);
    }

    internal static std.lx* gjr(std.lr* s, std.lx* t)
    {
        return t;
    }

    internal static void gjs(std.lx* s, std.lq* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static std.lq** gju(std.lq* _Pnode)
    {
        return (std.lq**)_Pnode;
    }

    internal static std.lt* gjy(std.lt* s, std.lq* _Pnode, std.ls* _Plist)
    {
        *(std.lq**)s = _Pnode;
        return s;
    }

    internal static std.lw* gkb(std.lw* s)
    {
        return s;
    }

    internal static std.lq** gke(std.ld* s)
    {
        return (std.lq**)(*(byte**)s + 16);
    }

    internal static std.lx* gkh(std.lx* s)
    {
        return s;
    }

    internal static void gki(std.ly* s, std.lq* _Ptr, ulong __unnamed001)
    {
        delete(_Ptr);
    }

    internal static std.la* gjx(std.la* s)
    {
        gks((std.lt*)s);
        return s;
    }

    internal static std.fw* gko(std.lv* s, ulong _Count)
    {
        void* t = null;
        if (_Count != 0UL)
        {
            if (_Count <= 230584300921369395UL)
            {
                t = @new(_Count * 80UL);
            }
            if (t == null)
            {
                hor();
                return null;
            }
        }
        return (std.fw*)t;
    }

    internal static std.ly* gkq(std.ly* s)
    {
        return s;
    }

    internal static std.fw* gkt(std.lw* s, ulong _Count)
    {
        void* t = null;
        if (_Count != 0UL)
        {
            if (_Count <= 230584300921369395UL)
            {
                t = @new(_Count * 80UL);
            }
            if (t == null)
            {
                hor();
                return null;
            }
        }
        return (std.fw*)t;
    }

    internal static std.lq* gku(std.lx* s, ulong _Count)
    {
        void* t = null;
        if (_Count != 0UL)
        {
            if (_Count <= 256204778801521550UL)
            {
                t = @new(_Count * 72UL);
            }
            if (t == null)
            {
                hor();
                return null;
            }
        }
        return (std.lq*)t;
    }

    internal static std.lq* gkv(std.ly* s, ulong _Count)
    {
        void* t = null;
        if (_Count != 0UL)
        {
            if (_Count <= 256204778801521550UL)
            {
                t = @new(_Count * 72UL);
            }
            if (t == null)
            {
                hor();
                return null;
            }
        }
        return (std.lq*)t;
    }

    internal static KeyboardManager.KeyMapItem* gli(KeyboardManager.KeyMapItem* _Arg)
    {
        return _Arg;
    }

    internal static std.ke* glk(std.ke* s, std.kt* A_0)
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

    internal static void glo(std.lv* s, std.fw** _Ptr)
    {
    }

    internal static KeyboardManager.KeyMapItem* glp(KeyboardManager.KeyMapItem* _Val)
    {
        return _Val;
    }

    internal static void gls(std.km** _Left, std.km** _Right)
    {
        std.km* _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
    }

    internal static void glt(ulong* _Left, ulong* _Right)
    {
        ulong _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
    }

    internal static std.lf* glu(std.lf* _Val)
    {
        return _Val;
    }

    internal static std.eo* glv(std.lf* _Val)
    {
        return (std.eo*)_Val;
    }

    internal static std.lq** glw(std.lq** _Val)
    {
        return _Val;
    }

    internal static void glx(std.lx* s, std.lq** _Ptr)
    {
    }

    internal static void gly(std.lx* s, std.lf* _Ptr)
    {
        ggc((std.eo*)_Ptr, true, 0UL);
    }

    internal static void glz(std.lv* s, std.fw** _Ptr, std.fw** t)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *t;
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

    internal static void gma(std.lx* s, std.lq** _Ptr, std.lq** t)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *t;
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

    internal static std.fw* gmb(ulong _Count, std.fw* __unnamed001)
    {
        void* t = null;
        if (_Count != 0UL)
        {
            if (_Count <= 230584300921369395UL)
            {
                t = @new(_Count * 80UL);
            }
            if (t == null)
            {
                hor();
                return null;
            }
        }
        return (std.fw*)t;
    }

    internal static std.lq* gmc(ulong _Count, std.lq* __unnamed001)
    {
        void* t = null;
        if (_Count != 0UL)
        {
            if (_Count <= 256204778801521550UL)
            {
                t = @new(_Count * 72UL);
            }
            if (t == null)
            {
                hor();
                return null;
            }
        }
        return (std.lq*)t;
    }

    internal static std.fw* gme(std.hd* s)
    {
        return *(std.fw**)s;
    }

    internal static ulong gmf(std.ex* s)
    {
        return 230584300921369395UL;
    }

    internal static ulong gmg(std.lv* s)
    {
        return 230584300921369395UL;
    }

    internal static ulong gmh(std.lw* _Al)
    {
        return 230584300921369395UL;
    }

    internal static ulong gmi(std.lw* s)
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

    internal static void gna(std.lw* _Al, std.fw** _Ptr)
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

    internal static void gne(std.ly* _Al, std.lq** _Ptr)
    {
    }

    internal static void gnf(std.ly* _Al, std.lf* _Ptr)
    {
        ggc((std.eo*)_Ptr, true, 0UL);
    }

    internal static std.fw** gng(std.fw** _Arg)
    {
        return _Arg;
    }

    internal static void gnh(std.lw* _Al, std.fw** _Ptr, std.fw** t)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *t;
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

    internal static void gnj(std.ly* _Al, std.lq** _Ptr, std.lq** t)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *t;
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

    internal static void gnm(std.li* s, std.lq* _Pnode)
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

    internal static void gnq(std.lx* s, std.lf* _Ptr, std.lc* t)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                gou(_Ptr, t);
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

    internal static void gnv(std.lv* s, KeyboardManager.KeyMapItem* _Ptr, KeyboardManager.KeyMapItem* t)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                ggd(_Ptr, t);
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

    internal static void gnx(std.lw* s, std.fw** _Ptr)
    {
    }

    internal static std.km** gnz(std.km** _Arg)
    {
        return _Arg;
    }

    internal static void goa(std.ly* s, std.lq** _Ptr)
    {
    }

    internal static void gob(std.ly* s, std.lf* _Ptr)
    {
        ggc((std.eo*)_Ptr, true, 0UL);
    }

    internal static void goc(std.lw* s, std.fw** _Ptr, std.fw** t)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *t;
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

    internal static void god(std.ly* s, std.lq** _Ptr, std.lq** t)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *t;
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

    internal static void* gof(std.lf* s, uint A_0)
    {
        ggc((std.eo*)s, true, 0UL);
        if ((A_0 & 1U) != 0U)
        {
            delete(s);
        }
        return s;
    }

    internal static void gog(std.lf* s)
    {
        ggc((std.eo*)s, true, 0UL);
    }

    internal static ulong goh(std.ld* s)
    {
        return 256204778801521550UL;
    }

    internal static ulong goi(std.lx* s)
    {
        return 256204778801521550UL;
    }

    internal static ulong goj(std.ly* _Al)
    {
        return 256204778801521550UL;
    }

    internal static ulong gok(std.ly* s)
    {
        return 256204778801521550UL;
    }

    internal static void gol(std.ly* _Al, std.lf* _Ptr, std.lc* s)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                gou(_Ptr, s);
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

    internal static std.lq* gom(std.ld* s, std.lq* _Node, std.lf* __unnamed001)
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

    internal static void gop(std.lw* _Al, KeyboardManager.KeyMapItem* _Ptr, KeyboardManager.KeyMapItem* s)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                ggd(_Ptr, s);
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

    internal static void gor(std.ly* s, std.lf* _Ptr, std.lc* t)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                gou(_Ptr, t);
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

    internal static void gos(std.lw* s, KeyboardManager.KeyMapItem* _Ptr, KeyboardManager.KeyMapItem* t)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                ggd(_Ptr, t);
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

    internal static std.eo* gdu(std.eo* s, std.eo* _Right)
    {
        return gdu(s, _Right, 0UL, System.UInt64.MaxValue);
    }
    internal static std.eo* ivg(std.eo* s, std.eo* _Right)
    {
        if (s != _Right)
        {
            gdu(s, _Right, 0UL, System.UInt64.MaxValue);
        }
        return s;
    }

    internal static void gpa()
    {
        s_vicPixelSize13 = s_vicPixelSize / 3f;
    }

    internal static void gpb()
    {
        s_vicPixelSize23 = (float)(((double)s_vicPixelSize * 2.0) / 3.0);
    }

    internal static std.mj* gpc(std.mi* s, std.mj* t)
    {
        *(long*)t = *(long*)s;
        return t;
    }

    internal static LayerTransformGroup* gpe(std.mi* s, ulong _Pos)
    {
        return (LayerTransformGroup*)(*(byte**)s + (long)(_Pos * 92UL));
    }

    internal static void gpk(std.mi* s, LayerTransformGroup* _First, LayerTransformGroup* _Last)
    {
    }

    internal static void gpn(std.mi* s, LayerTransformGroup* A_0, LayerTransformGroup* A_1)
    {
    }

    internal static std.mk* gpo(std.mk* s)
    {
        return s;
    }

    internal static std.mm* gpp(std.ml* s, std.mm* t)
    {
        return t;
    }

    internal static std.mj* gpq(std.mj* s, LayerTransformGroup* _Parg, std._Container_base0* _Pvector)
    {
        *(LayerTransformGroup**)s = _Parg;
        return s;
    }

    internal static std.mj* gpr(std.mj* s, long _Off)
    {
        *(long*)s = *(long*)s + (_Off * 92L);
        return s;
    }

    internal static ulong gpt(std.mi* s)
    {
        return 200508087757712517UL;
    }

    internal static std.mm* gpx(std.mm* s)
    {
        return s;
    }

    internal static void gpy(std.mm* s, LayerTransformGroup* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static std.mh* gpz(std.mh* s, LayerTransformGroup* _Parg, std._Container_base0* _Pvector)
    {
        *(LayerTransformGroup**)s = _Parg;
        return s;
    }

    internal static std.mh* gqa(std.mh* s, long _Off)
    {
        *(long*)s = *(long*)s + (_Off * 92L);
        return s;
    }

    internal static void gqc(std.mk* s, LayerTransformGroup* _Ptr, ulong __unnamed001)
    {
        delete(_Ptr);
    }

    internal static LayerTransformGroup* gqd(std.mm* s, ulong _Count)
    {
        void* t = null;
        if (_Count != 0UL)
        {
            if (_Count <= 200508087757712517UL)
            {
                t = @new(_Count * 92UL);
            }
            if (t == null)
            {
                hor();
                return null;
            }
        }
        return (LayerTransformGroup*)t;
    }

    internal static ulong gqe(std.mm* s)
    {
        return 200508087757712517UL;
    }

    internal static LayerTransformGroup* gqf(std.mk* s, ulong _Count)
    {
        void* t = null;
        if (_Count != 0UL)
        {
            if (_Count <= 200508087757712517UL)
            {
                t = @new(_Count * 92UL);
            }
            if (t == null)
            {
                hor();
                return null;
            }
        }
        return (LayerTransformGroup*)t;
    }

    internal static ulong gqg(std.mk* _Al)
    {
        return 200508087757712517UL;
    }

    internal static ulong gqh(std.mk* s)
    {
        return 200508087757712517UL;
    }

    internal static LayerTransformGroup* gqi(LayerTransformGroup* _Val)
    {
        return _Val;
    }

    internal static void gqm(LayerTransformGroup* _First, LayerTransformGroup* _Last, std.mm* _Al)
    {
    }

    internal static LayerTransformGroup* gqo(ulong _Count, LayerTransformGroup* __unnamed001)
    {
        void* t = null;
        if (_Count != 0UL)
        {
            if (_Count <= 200508087757712517UL)
            {
                t = @new(_Count * 92UL);
            }
            if (t == null)
            {
                hor();
                return null;
            }
        }
        return (LayerTransformGroup*)t;
    }

    internal static LayerTransformGroup* gqp(LayerTransformGroup* _Arg)
    {
        return _Arg;
    }

    internal static LayerTransformGroup* gqr(LayerTransformGroup* _Arg)
    {
        return _Arg;
    }

    internal static std._Nonscalar_ptr_iterator_tag gqt(LayerTransformGroup* A_0, LayerTransformGroup* A_1)
    {
        std._Nonscalar_ptr_iterator_tag ar_ret = default(std._Nonscalar_ptr_iterator_tag);
        return ar_ret;
    }

    internal static void gqm(LayerTransformGroup* _First, LayerTransformGroup* _Last, std.mm* _Al, std._Nonscalar_ptr_iterator_tag __unnamed003)
    {
    }

    internal static LayerTransformGroup* gqu(LayerTransformGroup* _First, LayerTransformGroup* _Last, LayerTransformGroup* _Dest, std.mm* _Al)
    {
        std._Nonscalar_ptr_iterator_tag t = default(std._Nonscalar_ptr_iterator_tag);
        return gre(_First, _Last, _Dest, _Al, 0L, t);
    }

    internal static LayerTransformGroup* gqx(LayerTransformGroup* _Arg)
    {
        return _Arg;
    }

    internal static void gqy(std.mm* s, LayerTransformGroup* _Ptr)
    {
    }

    internal static LayerTransformGroup* gqz(LayerTransformGroup* _Src)
    {
        return _Src;
    }

    internal static LayerTransformGroup* gra(LayerTransformGroup* _First, LayerTransformGroup* _Last, LayerTransformGroup* _Dest, std.mm* _Al)
    {
        std._Nonscalar_ptr_iterator_tag t = default(std._Nonscalar_ptr_iterator_tag);
        return gre(_First, _Last, _Dest, _Al, 0L, t);
    }

    internal static LayerTransformGroup** grb(LayerTransformGroup** _Dest, LayerTransformGroup* _Src)
    {
        *_Dest = _Src;
        return _Dest;
    }

    internal static void grc(std.mk* _Al, LayerTransformGroup* _Ptr)
    {
    }

    internal static LayerTransformGroup* grd(LayerTransformGroup* A_0)
    {
        return null;
    }

    internal static void grf(std.mk* s, LayerTransformGroup* _Ptr)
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

    internal static void grl(int* _Left, int* _Right)
    {
        int _Tmp = *_Left;
        *_Left = *_Right;
        *_Right = _Tmp;
    }

    internal static ulong Pack2UINT32AsUINT64(uint unHigh, uint unLow)
    {
        return (ulong)unHigh << 32 | unLow;
    }

    internal static std.oe* gtj(std.od* s, std.oe* t)
    {
        *(long*)t = *(long*)s;
        return t;
    }

    internal static VideoEncoderBuffer** gtq(std.oe* s)
    {
        return (VideoEncoderBuffer**)(*(byte**)s + 16);
    }

    internal static bool gts(std.ob* s, std.ob* _Right)
    {
        return *(long*)s != *(long*)_Right;
    }

    internal static void gva(std.oo* s)
    {
        delete(*(void**)s);
    }

    internal static std.op* gvj(std.od* s, std.op* t)
    {
        *(long*)t = *(long*)s;
        return t;
    }

    internal static void gvl(std.od* s)
    {
        gto(s);
    }

    internal static void gvn(std.oo* s, std.os* _Pnode)
    {
        delete(_Pnode);
    }

    internal static std.oq* gvo(std.oq* s)
    {
        return s;
    }

    internal static void gvp(std.ot* s)
    {
        delete(*(void**)s);
    }

    internal static std.os** gvq(std.os* _Pnode)
    {
        return (std.os**)(_Pnode);
    }

    internal static std.oe* gvs(std.oe* s, std.os* _Pnode, std.ou* _Plist)
    {
        *(std.os**)s = _Pnode;
        return s;
    }

    internal static VideoEncoderBuffer** gvt(std.ob* s)
    {
        return (VideoEncoderBuffer**)(*(byte**)s + 16);
    }

    internal static bool gvu(std.ob* s, std.ob* _Right)
    {
        return *(long*)s == *(long*)_Right;
    }

    internal static void gvy(std.ot* s, std.os* _Pnode)
    {
        delete(_Pnode);
    }

    internal static std.ov* gvz(std.ot* s, std.ov* t)
    {
        return t;
    }

    internal static void gwa(std.ov* s, std.os* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static std.ob* gwc(std.ob* s, std.os* _Pnode, std.ou* _Plist)
    {
        *(std.os**)s = _Pnode;
        return s;
    }

    internal static std.op* gwe(std.op* s, std.os* _Pnode, std.ou* _Plist)
    {
        *(std.os**)s = _Pnode;
        return s;
    }

    internal static std.os* gwf(std.ot* s)
    {
        return gwl(s, 0L, 0L);
    }

    internal static std.ov* gwg(std.ov* s)
    {
        return s;
    }

    internal static void gwh(std.ow* s, std.os* _Ptr, ulong __unnamed001)
    {
        delete(_Ptr);
    }

    internal static std.oc* gwj(std.oc* s, std.os* _Pnode, std.ou* _Plist)
    {
        *(std.os**)s = _Pnode;
        return s;
    }

    internal static std.os* gwk(std.oc* s)
    {
        return *(std.os**)s;
    }

    internal static std.ow* gwm(std.ow* s)
    {
        return s;
    }

    internal static std.os* gwn(std.ov* s, ulong _Count)
    {
        void* t = null;
        if (_Count != 0UL)
        {
            if (_Count <= 768614336404564650UL)
            {
                t = @new(_Count * 24UL);
            }
            if (t == null)
            {
                hor();
                return null;
            }
        }
        return (std.os*)t;
    }

    internal static std.os* gwo(std.ow* s, ulong _Count)
    {
        void* t = null;
        if (_Count != 0UL)
        {
            if (_Count <= 768614336404564650UL)
            {
                t = @new(_Count * 24UL);
            }
            if (t == null)
            {
                hor();
                return null;
            }
        }
        return (std.os*)t;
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

    internal static void gwt(std.ov* s, std.os** _Ptr)
    {
    }

    internal static void gwu(std.ov* s, VideoEncoderBuffer** _Ptr)
    {
    }

    internal static void gwv(std.ov* s, std.os** _Ptr, std.os** t)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *t;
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

    internal static std.os* gww(ulong _Count, std.os* __unnamed001)
    {
        void* t = null;
        if (_Count != 0UL)
        {
            if (_Count <= 768614336404564650UL)
            {
                t = @new(_Count * 24UL);
            }
            if (t == null)
            {
                hor();
                return null;
            }
        }
        return (std.os*)t;
    }

    internal static ulong gwy(std.od* s)
    {
        return 768614336404564650UL;
    }

    internal static ulong gwz(std.ov* s)
    {
        return 768614336404564650UL;
    }

    internal static ulong gxa(std.ow* _Al)
    {
        return 768614336404564650UL;
    }

    internal static ulong gxb(std.ow* s)
    {
        return 768614336404564650UL;
    }

    internal static VideoEncoderBuffer** gxc(VideoEncoderBuffer** _Arg)
    {
        return _Arg;
    }

    internal static void gxe(std.ow* _Al, std.os** _Ptr)
    {
    }

    internal static void gxf(std.ow* _Al, VideoEncoderBuffer** _Ptr)
    {
    }

    internal static std.os** gxg(std.os** _Arg)
    {
        return _Arg;
    }
}
