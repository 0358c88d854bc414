using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1 {
    /// <summary>
    /// One-shot gate for azq: Interlocked.Exchange sets it to 1, and only the caller that saw 0
    /// runs the unload work; aza puts it back to 0. FixedAddressValueType keeps each of these
    /// statics at one address, so native code can hold a pointer to it.
    /// </summary>
    [FixedAddressValueType]
    internal static int uninitializedFlag;
    /// <summary>
    /// azd resets it to b.Progress.NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static b.Progress loadProgress;
    /// <summary>
    /// azf resets it to b.Progress.NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static b.Progress unloadProgress;
    /// <summary>
    /// azq does nothing while this is 0; ayz sets it to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int unloadHandlerCount;
    /// <summary>
    /// azb sets it to false.
    /// </summary>
    [FixedAddressValueType]
    internal static bool isSafeToUnload;
    /// <summary>
    /// azc resets it to b.Progress.NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static b.Progress startupProgress;
    /// <summary>
    /// aze resets it to b.Progress.NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static b.Progress shutdownProgress;
    /// <summary>
    /// End marker of the app-domain exit list; _initatexit_app_domain makes it equal to the begin
    /// pointer, which means the list has no entries yet.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Raw GCHandle value. GetStoredHandle turns a non-null value back into a GCHandle, and bab
    /// sets it to null before calling bac.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* gcHandleToken;
    /// <summary>
    /// Nesting depth of bag and bah. bag sets it to 0 when it first creates the lock object and
    /// adds 1 on every call; bah subtracts 1 and calls bae when it reaches 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockDepth;
    /// <summary>
    /// Slot count of the app-domain exit list: 32, because the list gets a 256-byte block and each
    /// slot holds one 8-byte pointer.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;
    /// <summary>
    /// Start of the app-domain exit list, stored as the value returned by EncodePointer, so it has
    /// to pass through DecodePointer before it is used as an address.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Windows API that reverses EncodePointer; the result is only meaningful for values that
    /// EncodePointer produced in the same process.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* DecodePointer(void* _Ptr);

    /// <summary>
    /// Windows API that scrambles a pointer value so that a stored copy is not a usable address
    /// until it is decoded; both exit-list initialisers store their block through it.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    public static extern unsafe void* EncodePointer(void* _Ptr);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void _invalid_parameter_noinfo_noreturn();

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5,
        sbyte* p6, int* p7);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern int __CxxQueryExceptionSize();

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void* baq(ulong p0);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern int memcmp(void* p0, void* p1, ulong p2);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern int __CxxDetectRethrow(void* p0);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern ulong strlen(sbyte* p0);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);

    /// <summary>
    /// Native sized delete. The managed two-argument delete(void*, void*) further down is a
    /// separate overload whose body is empty.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void delete(void* p0, ulong p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void delete(void* p0);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void bar(sbyte* p0);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void bas(sbyte* p0);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void bat();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void* @new(ulong p0);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void bau(std.av* p0, long p1, Microsoft.Applications.Telemetry.PiiKind p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void bau(std.av* p0, std.av* p1, Microsoft.Applications.Telemetry.PiiKind p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe extern bool bav(Microsoft.Applications.Telemetry.EventProperties* p0, std.av* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern std.av* baw(Microsoft.Applications.Telemetry.EventProperties* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe extern bool bax(Microsoft.Applications.Telemetry.EventProperties* p0, std.av* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern std.av* bay(Microsoft.Applications.Telemetry.EventProperties* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void baz(Microsoft.Applications.Telemetry.EventProperties* p0, long p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern long bba(Microsoft.Applications.Telemetry.EventProperties* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void bbb(Microsoft.Applications.Telemetry.EventProperties* p0, Microsoft.Applications.Telemetry.EventPriority p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void bbc(Microsoft.Applications.Telemetry.EventProperties* p0, ulong p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void bbd(Microsoft.Applications.Telemetry.EventProperties* p0, std.av* p1, long p2, Microsoft.Applications.Telemetry.PiiKind p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void bbd(Microsoft.Applications.Telemetry.EventProperties* p0, std.av* p1, double p2, Microsoft.Applications.Telemetry.PiiKind p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void bbd(Microsoft.Applications.Telemetry.EventProperties* p0, std.av* p1, std.av* p2, Microsoft.Applications.Telemetry.PiiKind p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern std.ay* bbe(Microsoft.Applications.Telemetry.EventProperties* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void bbf(Microsoft.Applications.Telemetry.EventProperties* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern Microsoft.Applications.Telemetry.EventProperty* bbg(Microsoft.Applications.Telemetry.EventProperty* p0, Microsoft.Applications.Telemetry.EventProperty* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern Microsoft.Applications.Telemetry.EventProperty* bbh(Microsoft.Applications.Telemetry.EventProperty* p0, long p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void bbi(Microsoft.Applications.Telemetry.EventProperty* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void bbj(Microsoft.Applications.Telemetry.EventProperty* p0);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void* memcpy(void* p0, void* p1, ulong p2);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void* memmove(void* p0, void* p1, ulong p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void bbk(void* p0, ulong p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void bbk(void* p0);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void __std_exception_destroy(__std_exception_data* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern Microsoft.Applications.Telemetry.LogConfiguration* bbl(Microsoft.Applications.Telemetry.LogConfiguration* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern Microsoft.Applications.Telemetry.EventProperties* bbm(Microsoft.Applications.Telemetry.EventProperties* p0, std.av* p1);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern sbyte* strrchr(sbyte* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern Microsoft.Applications.Telemetry.ILogger* bbo(std.av* p0, Microsoft.Applications.Telemetry.LogConfiguration* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void bbp();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void bbq();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void bbr();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void bbs();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void bbt();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe extern bool bbu(std.av* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void bbu(Microsoft.Applications.Telemetry.TransmitProfile p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern Microsoft.Applications.Telemetry.ISemanticContext* bbv();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern Microsoft.Applications.Telemetry.ILogger* bbw(std.av* p0, std.av* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern Microsoft.Applications.Telemetry.ILogger* bbw(std.av* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern Microsoft.Applications.Telemetry.ILogger* bbw();

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int clock();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern std.av* bbx(Microsoft.Applications.Telemetry.EventProperty* p0, std.av* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void* _getFiberPtrId();

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern void __security_init_cookie();

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport(@"", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    /// <summary>
    /// Copies _N 16-bit chars by passing _N * 2 bytes to memcpy; for example, _N = 5 copies 10
    /// bytes. The ranges must not overlap (use wmemmove for that), and the byte count wraps for _N
    /// above ulong.MaxValue / 2.
    /// </summary>
    internal static unsafe char* wmemcpy(char* _S1, char* _S2, ulong _N) {
        char* _Result = (char*)memcpy(_S1, _S2, _N * 2);
        return _Result;
    }

    /// <summary>
    /// Overlap-tolerant form of wmemcpy: memmove of _N * 2 bytes, returning the destination as
    /// memmove reports it.
    /// </summary>
    internal static unsafe char* wmemmove(char* _S1, char* _S2, ulong _N) {
        char* _Result = (char*)memmove(_S1, _S2, _N * 2);
        return _Result;
    }

    /// <summary>
    /// Placement form: it allocates nothing and ignores _Size, handing back _Where. Callers that
    /// test the result for null (ajn, amw and others) therefore see null only when they passed null
    /// themselves.
    /// </summary>
    internal static unsafe void* @new(ulong _Size, void* _Where) {
        void* _Result = _Where;
        return _Result;
    }

    /// <summary>
    /// Placement counterpart with an empty body; nothing is freed.
    /// </summary>
    internal static unsafe void delete(void* _Where, void* _Placed) {
    }

    /// <summary>
    /// Copies _Count chars from _First2 to _First1 through wmemcpy.
    /// </summary>
    internal static unsafe char* sb(char* _First1, char* _First2, ulong _Count) {
        char* _Result;
        // With a count of 0 the destination is returned without calling wmemcpy, so neither
        // pointer is touched in that case.
        if (_Count == 0) {
            _Result = _First1;
        } else {
            _Result = wmemcpy(_First1, _First2, _Count);
        }

        return _Result;
    }

    /// <summary>
    /// Same as sb but goes through wmemmove, so source and destination may overlap; xe relies on
    /// this when it moves inline contents.
    /// </summary>
    internal static unsafe char* sc(char* _First1, char* _First2, ulong _Count) {
        char* _Result;
        if (_Count == 0) {
            _Result = _First1;
        } else {
            _Result = wmemmove(_First1, _First2, _Count);
        }

        return _Result;
    }

    /// <summary>
    /// Fills _Count chars starting at _First with _Ch through wmemset and returns what wmemset
    /// returns.
    /// </summary>
    internal static unsafe char* sd(char* _First, ulong _Count, [MarshalAs(UnmanagedType.U2)] char _Ch) {
        char* _Result = wmemset(_First, _Ch, _Count);
        return _Result;
    }

    /// <summary>
    /// Assigns one char by copying its 16 bits from _Right to _Left.
    /// </summary>
    internal static unsafe void sd(char* _Left, char* _Right) {
        *(ushort*)_Left = *(ushort*)_Right;
    }

    /// <summary>
    /// Compares _Count bytes with memcmp. A nonzero result keeps the sign memcmp gives it.
    /// </summary>
    internal static unsafe int se(sbyte* _First1, sbyte* _First2, ulong _Count) {
        int _Result;
        // A zero count yields 0 (equal) without reading either pointer.
        if (_Count == 0) {
            _Result = 0;
        } else {
            _Result = memcmp(_First1, _First2, _Count);
        }

        return _Result;
    }

    /// <summary>
    /// Byte length of a zero-terminated sequence. The first byte is checked so that the empty case
    /// returns 0 without calling strlen; _First must not be null.
    /// </summary>
    internal static unsafe ulong sf(sbyte* _First) {
        ulong _Result;
        if (*_First == 0) {
            _Result = 0;
        } else {
            _Result = strlen(_First);
        }

        return _Result;
    }

    /// <summary>
    /// Copies _Count bytes through memcpy; a zero count returns _First1 untouched. The ranges must
    /// not overlap.
    /// </summary>
    internal static unsafe sbyte* sg(sbyte* _First1, sbyte* _First2, ulong _Count) {
        sbyte* _Result;
        if (_Count == 0) {
            _Result = _First1;
        } else {
            _Result = (sbyte*)memcpy(_First1, _First2, _Count);
        }

        return _Result;
    }

    /// <summary>
    /// Copies bytes through memmove, so the ranges may overlap; a zero count returns _First1.
    /// </summary>
    internal static unsafe sbyte* sh(sbyte* _First1, sbyte* _First2, ulong _Count) {
        sbyte* _Result;
        if (_Count == 0) {
            _Result = _First1;
        } else {
            _Result = (sbyte*)memmove(_First1, _First2, _Count);
        }

        return _Result;
    }

    /// <summary>
    /// Assigns a single byte from _Right to _Left.
    /// </summary>
    internal static unsafe void si(sbyte* _Left, sbyte* _Right) {
        *_Left = *_Right;
    }

    /// <summary>
    /// Has an empty body. Every iterator constructor here (zu, zv, zw, aeb, apr, ark, arm) calls it
    /// with the owning container and nothing is recorded, so iterators hold only their node or
    /// element pointer.
    /// </summary>
    internal static unsafe void sj(std._Iterator_base0* _This, void* _Parent) {
    }

    /// <summary>
    /// Assignment-style operator that copies nothing and returns _This.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.au* sm(std.au* _This, std.au* _Right) {
        return _This;
    }

    /// <summary>
    /// Teardown chain for the exception types. so hands a runtime_error to rz as its exception
    /// base, and sq, su and sw below route range_error, _System_error and system_error down the
    /// same chain.
    /// </summary>
    internal static unsafe void so(std.runtime_error* _This) {
        rz((std.exception*)_This);
    }

    internal static unsafe void sq(std.range_error* _This) {
        so((std.runtime_error*)_This);
    }

    /// <summary>
    /// bad_cast skips runtime_error and goes straight to rz.
    /// </summary>
    internal static unsafe void ss(std.bad_cast* _This) {
        rz((std.exception*)_This);
    }

    internal static unsafe void su(std._System_error* _This) {
        so((std.runtime_error*)_This);
    }

    internal static unsafe void sw(std.system_error* _This) {
        su((std._System_error*)_This);
    }

    /// <summary>
    /// tc, td and te each cast to the next type in their chain and forward the call; nothing else
    /// happens here.
    /// </summary>
    internal static unsafe void tc(std.bb* _This) {
        ua((std.bm*)_This);
    }

    internal static unsafe void td(std.bc* _This) {
        tu((std.bj*)_This);
    }

    internal static unsafe void te(std.bd* _This) {
        tl((std.bg*)_This);
    }

    /// <summary>
    /// Pre-increment on a be iterator: vi moves the stored node pointer to its successor through
    /// xm, and the same object is returned.
    /// </summary>
    internal static unsafe std.be* tf(std.be* _This) {
        vi((std.af*)_This);
        return _This;
    }

    /// <summary>
    /// Dereference: vf reads the 40-byte value block of the current node through xq and zy, and vc
    /// passes it through unchanged.
    /// </summary>
    internal static unsafe std.FixedBlock40A* tg(std.be* _This) {
        return vc(vf(_This));
    }

    /// <summary>
    /// Iterator inequality: true when vh finds that the two iterators hold different node pointers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool th(std.af* _This, std.af* _Right) {
        return !vh(_This, _Right);
    }

    /// <summary>
    /// Builds an iterator on the node read through vj, which is the container's first pointer field
    /// (the head node). vk supplies the container pointer, which sj then ignores.
    /// </summary>
    internal static unsafe std.be* tj(std.bg* _This, std.be* _Pnodevec) {
        vg(_Pnodevec, *(std.ca**)vj((std.cc*)_This), vk((std.cc*)_This));
        return _Pnodevec;
    }

    /// <summary>
    /// Builds an iterator on the node stored in the head's aab link, found through vp, whereas tj
    /// stands on the head itself.
    /// </summary>
    internal static unsafe std.be* tk(std.bg* _This, std.be* _Pnodevec) {
        vg(_Pnodevec, *(std.ca**)vp(_This), vk((std.cc*)_This));
        return _Pnodevec;
    }

    /// <summary>
    /// Pre-increment for bh iterators, stepping through vu and xl.
    /// </summary>
    internal static unsafe std.bh* tn(std.bh* _This) {
        vu((std.ag*)_This);
        return _This;
    }

    /// <summary>
    /// Dereference for bh iterators, yielding the 64-byte value block through vs and yb.
    /// </summary>
    internal static unsafe std.FixedBlock64A* to(std.bh* _This) {
        return vb(vs(_This));
    }

    /// <summary>
    /// tp is the negation of tq, which compares the raw bx node pointers, so two iterators are
    /// equal exactly when they stand on the same node.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool tp(std.ag* _This, std.ag* _Right) {
        return !tq(_This, _Right);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool tq(std.ag* _This, std.ag* _Right) {
        return *(std.bx**)_This == *(std.bx**)_Right;
    }

    /// <summary>
    /// Head-node iterator for bj, mirroring tj.
    /// </summary>
    internal static unsafe std.bh* ts(std.bj* _This, std.bh* _Pnodevec) {
        vt(_Pnodevec, *(std.bx**)vv((std.cf*)_This), vw((std.cf*)_This));
        return _Pnodevec;
    }

    /// <summary>
    /// Iterator on the node in the bj head's aab link, mirroring tk.
    /// </summary>
    internal static unsafe std.bh* tt(std.bj* _This, std.bh* _Pnodevec) {
        vt(_Pnodevec, *(std.bx**)wb(_This), vw((std.cf*)_This));
        return _Pnodevec;
    }

    /// <summary>
    /// Pre-increment for bk iterators through wh and xk.
    /// </summary>
    internal static unsafe std.bk* tv(std.bk* _This) {
        wh((std.ah*)_This);
        return _This;
    }

    /// <summary>
    /// Dereference for bk iterators, returning the bl value pointer found by we and yl.
    /// </summary>
    internal static unsafe std.bl* tw(std.bk* _This) {
        return va(we(_This));
    }

    /// <summary>
    /// Inequality for ah iterators, through wg's node-pointer comparison.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool tx(std.ah* _This, std.ah* _Right) {
        return !wg(_This, _Right);
    }

    /// <summary>
    /// Head-node iterator for bm, built the same way as tj.
    /// </summary>
    internal static unsafe std.bk* ty(std.bm* _This, std.bk* _Pnodevec) {
        wf(_Pnodevec, *(std.cg**)wi((std.ci*)_This), wj((std.ci*)_This));
        return _Pnodevec;
    }

    /// <summary>
    /// Iterator for bm starting at the node in the head's aab link, reached through wm.
    /// </summary>
    internal static unsafe std.bk* tz(std.bm* _This, std.bk* _Pnodevec) {
        wf(_Pnodevec, *(std.cg**)wm(_This), wj((std.ci*)_This));
        return _Pnodevec;
    }

    /// <summary>
    /// Reads the 64-bit value at the field returned by wo and reinterprets it as unsigned.
    /// </summary>
    internal static unsafe ulong ub(std.am* _This) {
        return (ulong)*(long*)wo((std.cn*)_This);
    }

    /// <summary>
    /// Hands over the pointer held in the first slot and nulls the slot, so a later ug frees
    /// nothing that the caller now owns.
    /// </summary>
    internal static unsafe sbyte* ue(msclr.interop.details.bp* _This) {
        sbyte* _Result;
        sbyte* _Ptr = *(sbyte**)_This;
        *(sbyte**)_This = null;
        _Result = _Ptr;
        return _Result;
    }

    /// <summary>
    /// Reads the held pointer without giving up ownership.
    /// </summary>
    internal static unsafe sbyte* uf(msclr.interop.details.bp* _This) {
        sbyte* _Result = *(sbyte**)_This;
        return _Result;
    }

    /// <summary>
    /// Frees the held pointer through bbk; the slot itself is not cleared.
    /// </summary>
    internal static unsafe void ug(msclr.interop.details.bp* _This) {
        bbk(*(sbyte**)_This);
    }

    /// <summary>
    /// Allocates _size bytes through baq and stores the result in the slot, overwriting whatever
    /// pointer the slot held before.
    /// </summary>
    internal static unsafe msclr.interop.details.bp* uh(msclr.interop.details.bp* _This, ulong _size) {
        sbyte* _Ptr = (sbyte*)baq(_size);
        *(sbyte**)_This = _Ptr;
        return _This;
    }

    /// <summary>
    /// Returns the char pointer of an aw object by casting it to bq and calling wu, which picks the
    /// storage through yz and yu.
    /// </summary>
    internal static unsafe char* ui(std.aw* _This) {
        return wu((std.bq*)_This);
    }

    /// <summary>
    /// Three-way comparison: passes each operand's xb pointer and the count read through wx to xg,
    /// so the sign of the result is decided by xg (bytes first, then counts).
    /// </summary>
    internal static unsafe int um(std.av* _This, std.av* _Right) {
        return xg(xb((std.br*)_This), (ulong)*(long*)wx((std.br*)_This), xb((std.br*)_Right),
            (ulong)*(long*)wx((std.br*)_Right));
    }

    /// <summary>
    /// True when the count read through wx is zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool un(std.av* _This) {
        return *(long*)wx((std.br*)_This) == 0;
    }

    /// <summary>
    /// The same wx count, returned as unsigned.
    /// </summary>
    internal static unsafe ulong uo(std.av* _This) {
        return (ulong)*(long*)wx((std.br*)_This);
    }

    /// <summary>
    /// Pointer to the first byte, obtained from xb.
    /// </summary>
    internal static unsafe sbyte* up(std.av* _This) {
        return xb((std.br*)_This);
    }

    /// <summary>
    /// Measures _Ptr with sf and forwards to the three-argument uq, so _Ptr must be non-null and
    /// zero-terminated.
    /// </summary>
    internal static unsafe std.av* uq(std.av* _This, sbyte* _Ptr) {
        return uq(_This, _Ptr, sf(_Ptr));
    }

    /// <summary>
    /// Forwards _Right together with 0L and jn to the four-argument uq.
    /// </summary>
    internal static unsafe std.av* uq(std.av* _This, std.av* _Right) {
        return uq(_This, _Right, 0L, jn);
    }

    /// <summary>
    /// Assignment that does nothing when both pointers are the same object.
    /// </summary>
    internal static unsafe std.av* ur(std.av* _This, std.av* _Right) {
        if (_This != _Right) {
            if (afe(bjv((std.br*)_This), wy((std.br*)_Right))) {
            }

            // Only for distinct objects does xh do the work.
            xh(_This, _Right);
        }

        return _This;
    }

    /// <summary>
    /// Teardown chain for bq: uu → uw → uy → wq. wq has an empty body, so nothing is released along
    /// this path.
    /// </summary>
    internal static unsafe void uu(std.bq* _This) {
        uw((std.bs*)_This);
    }

    /// <summary>
    /// Same chain for br, ending in the empty wv.
    /// </summary>
    internal static unsafe void uv(std.br* _This) {
        ux((std.bt*)_This);
    }

    internal static unsafe void uw(std.bs* _This) {
        uy((std.bu*)_This);
    }

    internal static unsafe void ux(std.bt* _This) {
        uz((std.bv*)_This);
    }

    internal static unsafe void uy(std.bu* _This) {
        wq((std.bu._Bxty*)_This);
    }

    internal static unsafe void uz(std.bv* _This) {
        wv((std.bv._Bxty*)_This);
    }

    /// <summary>
    /// va, vb and vc pass their pointer through afi, afj and afk, each of which returns it
    /// unchanged.
    /// </summary>
    internal static unsafe std.bl* va(std.bl* _Val) {
        std.bl* _Result = afi(_Val);
        return _Result;
    }

    internal static unsafe std.FixedBlock64A* vb(std.FixedBlock64A* _Val) {
        std.FixedBlock64A* _Result = afj(_Val);
        return _Result;
    }

    internal static unsafe std.FixedBlock40A* vc(std.FixedBlock40A* _Val) {
        std.FixedBlock40A* _Result = afk(_Val);
        return _Result;
    }

    /// <summary>
    /// Reads the node pointer stored at the start of a bw iterator.
    /// </summary>
    internal static unsafe std.bx* vd(std.bw* _This) {
        return *(std.bx**)_This;
    }

    /// <summary>
    /// Reads the node pointer stored at the start of a bz iterator.
    /// </summary>
    internal static unsafe std.ca* ve(std.bz* _This) {
        return *(std.ca**)_This;
    }

    /// <summary>
    /// Value block of a be iterator's current node, obtained through xq.
    /// </summary>
    internal static unsafe std.FixedBlock40A* vf(std.be* _This) {
        return xq((std.af*)_This);
    }

    /// <summary>
    /// Points a be iterator at _Pnode through xr and zw; _Plist only reaches the empty sj.
    /// </summary>
    internal static unsafe std.be* vg(std.be* _This, std.ca* _Pnode, std.cb* _Plist) {
        xr((std.af*)_This, _Pnode, _Plist);
        return _This;
    }

    /// <summary>
    /// Iterator equality, defined as identity of the stored ca node pointers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool vh(std.af* _This, std.af* _Right) {
        return *(std.ca**)_This == *(std.ca**)_Right;
    }

    /// <summary>
    /// Advances a ca-node iterator in place through xm and returns it.
    /// </summary>
    internal static unsafe std.af* vi(std.af* _This) {
        xm((std.bz*)_This);
        return _This;
    }

    /// <summary>
    /// Address of the head-node slot: vk's container pointer reinterpreted as ca**. This only works
    /// while the head pointer is the first field of cc.
    /// </summary>
    internal static unsafe std.ca** vj(std.cc* _This) {
        return (std.ca**)vk(_This);
    }

    /// <summary>
    /// Container pointer for iterators, obtained by reinterpreting cc as cu, cv and then cb; the
    /// address does not move.
    /// </summary>
    internal static unsafe std.cb* vk(std.cc* _This) {
        return xp(xn((std.cu*)_This));
    }

    /// <summary>
    /// The cd object at the same address as cc, obtained through xo.
    /// </summary>
    internal static unsafe std.cd* vl(std.cc* _This) {
        return xo((std.cu*)_This);
    }

    /// <summary>
    /// Releases the head node read through vj, using xs.
    /// </summary>
    internal static unsafe void vm(std.cc* _This) {
        xs(_This, *(std.ca**)vj(_This));
    }

    /// <summary>
    /// Key of a node: xu gives its 40-byte value block, and xw reinterprets the start of that block
    /// as std.av, so the key must be the first member of the block.
    /// </summary>
    internal static unsafe std.av* vn(std.bg* _This, std.ca* _Pnode) {
        std.av* _Result = xw(_This, xu(_Pnode));
        return _Result;
    }

    /// <summary>
    /// Address of the head's aab link, reached through bjj and xv.
    /// </summary>
    internal static unsafe std.ca** vp(std.bg* _This) {
        std.ca** _Result = xv(*(std.ca**)bjj((std.cc*)_This));
        return _Result;
    }

    /// <summary>
    /// Looks up _Keyval with afl and points _Pnodevec at the node found, which is the head when no
    /// node qualifies.
    /// </summary>
    internal static unsafe std.be* vq(std.bg* _This, std.be* _Pnodevec, std.av* _Keyval) {
        vg(_Pnodevec, afl(_This, _Keyval), vk((std.cc*)_This));
        return _Pnodevec;
    }

    /// <summary>
    /// Constructs bg by handing _Parg to xt.
    /// </summary>
    internal static unsafe std.bg* vr(std.bg* _This, std.cd* _Parg) {
        xt((std.cc*)_This, _Parg);
        return _This;
    }

    /// <summary>
    /// vs through wd repeat the bg routines for the bj family, whose nodes are std.bx with 64-byte
    /// value blocks; each method matches its ca-family twin above.
    /// </summary>
    internal static unsafe std.FixedBlock64A* vs(std.bh* _This) {
        return yb((std.ag*)_This);
    }

    internal static unsafe std.bh* vt(std.bh* _This, std.bx* _Pnode, std.ce* _Plist) {
        yc((std.ag*)_This, _Pnode, _Plist);
        return _This;
    }

    /// <summary>
    /// Advances a bx-node iterator through xl.
    /// </summary>
    internal static unsafe std.ag* vu(std.ag* _This) {
        xl((std.bw*)_This);
        return _This;
    }

    internal static unsafe std.bx** vv(std.cf* _This) {
        return (std.bx**)vw(_This);
    }

    /// <summary>
    /// Container pointer for bj iterators, obtained through the xy and ya casts.
    /// </summary>
    internal static unsafe std.ce* vw(std.cf* _This) {
        return ya(xy((std.cw*)_This));
    }

    internal static unsafe std.cd* vx(std.cf* _This) {
        return xz((std.cw*)_This);
    }

    internal static unsafe void vy(std.cf* _This) {
        yd(_This, *(std.bx**)vv(_This));
    }

    /// <summary>
    /// Key of a bx node: the first member of its 64-byte value block, reinterpreted by yh.
    /// </summary>
    internal static unsafe std.av* vz(std.bj* _This, std.bx* _Pnode) {
        std.av* _Result = yh(_This, yf(_Pnode));
        return _Result;
    }

    internal static unsafe std.bx** wb(std.bj* _This) {
        std.bx** _Result = yg(*(std.bx**)bjm((std.cf*)_This));
        return _Result;
    }

    /// <summary>
    /// Looks up _Keyval in bj through afm and stores the result in _Pnodevec.
    /// </summary>
    internal static unsafe std.bh* wc(std.bj* _This, std.bh* _Pnodevec, std.av* _Keyval) {
        vt(_Pnodevec, afm(_This, _Keyval), vw((std.cf*)_This));
        return _Pnodevec;
    }

    internal static unsafe std.bj* wd(std.bj* _This, std.cd* _Parg) {
        ye((std.cf*)_This, _Parg);
        return _This;
    }

    /// <summary>
    /// we through wn provide the same pieces for the bm family, whose nodes are std.cg holding
    /// std.bl values.
    /// </summary>
    internal static unsafe std.bl* we(std.bk* _This) {
        return yl((std.ah*)_This);
    }

    internal static unsafe std.bk* wf(std.bk* _This, std.cg* _Pnode, std.ch* _Plist) {
        ym((std.ah*)_This, _Pnode, _Plist);
        return _This;
    }

    /// <summary>
    /// Equality of ah iterators, compared by cg node pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool wg(std.ah* _This, std.ah* _Right) {
        return *(std.cg**)_This == *(std.cg**)_Right;
    }

    /// <summary>
    /// Advances a cg-node iterator through xk.
    /// </summary>
    internal static unsafe std.ah* wh(std.ah* _This) {
        xk((std.ct*)_This);
        return _This;
    }

    internal static unsafe std.cg** wi(std.ci* _This) {
        return (std.cg**)wj(_This);
    }

    /// <summary>
    /// Container pointer for bm iterators, obtained through the yj and yk casts.
    /// </summary>
    internal static unsafe std.ch* wj(std.ci* _This) {
        return yk(yj((std.cy*)_This));
    }

    /// <summary>
    /// Releases the head cg node through yn.
    /// </summary>
    internal static unsafe void wk(std.ci* _This) {
        yn(_This, *(std.cg**)wi(_This));
    }

    /// <summary>
    /// Address of the bm head's aaz link, reached through bjp and yp.
    /// </summary>
    internal static unsafe std.cg** wm(std.bm* _This) {
        std.cg** _Result = yp(*(std.cg**)bjp((std.ci*)_This));
        return _Result;
    }

    internal static unsafe std.bm* wn(std.bm* _This, std.cd* _Parg) {
        yo((std.ci*)_This, _Parg);
        return _This;
    }

    /// <summary>
    /// Ordering predicate used during tree search: _This is ignored and the answer is afn(_Left,
    /// _Right), which is um(_Left, _Right) &lt; 0.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool wp(std.cd* _This, std.av* _Left, std.av* _Right) {
        return afn(_Left, _Right);
    }

    /// <summary>
    /// Empty; the uy teardown chain ends here.
    /// </summary>
    internal static unsafe void wq(std.bu._Bxty* _This) {
    }

    /// <summary>
    /// Allocator view of bq at the same address, obtained through yt.
    /// </summary>
    internal static unsafe std.co* ws(std.bq* _This) {
        std.co* _Result = yt((std.bs*)_This);
        return _Result;
    }

    /// <summary>
    /// Default-constructs bq through afo, which sets up the allocator part and then the storage.
    /// </summary>
    internal static unsafe std.bq* wt(std.bq* _This) {
        std._Zero_then_variadic_args_t _Unnamed_0 = default(std._Zero_then_variadic_args_t);
        afo((std.bs*)_This, _Unnamed_0);
        return _This;
    }

    /// <summary>
    /// Char pointer of bq, reached through yz and yu.
    /// </summary>
    internal static unsafe char* wu(std.bq* _This) {
        return yu(yz(_This));
    }

    /// <summary>
    /// Alternative char-pointer path, through bki and bkh.
    /// </summary>
    internal static unsafe char* bjt(std.bq* _This) {
        return bkh(bki(_This));
    }

    internal static unsafe void wv(std.bv._Bxty* _This) {
    }

    /// <summary>
    /// wy and bjv both give br's allocator view cq at the same address, through za and bkj.
    /// </summary>
    internal static unsafe std.cq* wy(std.br* _This) {
        std.cq* _Result = za((std.bt*)_This);
        return _Result;
    }

    internal static unsafe std.cq* bjv(std.br* _This) {
        std.cq* _Result = bkj((std.bt*)_This);
        return _Result;
    }

    /// <summary>
    /// Hands _Al and br's own allocator to the two-argument afq, which only builds a tag and calls
    /// an empty three-argument overload.
    /// </summary>
    internal static unsafe void wz(std.br* _This, std.cq* _Al) {
        afq(bjv(_This), _Al);
    }

    /// <summary>
    /// Default-constructs br through afr.
    /// </summary>
    internal static unsafe std.br* xa(std.br* _This) {
        std._Zero_then_variadic_args_t _Unnamed_0 = default(std._Zero_then_variadic_args_t);
        afr((std.bt*)_This, _Unnamed_0);
        return _This;
    }

    /// <summary>
    /// Byte pointer of br, reached through zg and zb; bjw below reaches one through bkl and bkk.
    /// </summary>
    internal static unsafe sbyte* xb(std.br* _This) {
        return zb(zg(_This));
    }

    internal static unsafe sbyte* bjw(std.br* _This) {
        return bkk(bkl(_This));
    }

    /// <summary>
    /// Returns an aw object to its inline state. With _Built true and a yx field of 8 or more, the
    /// first _Newsize chars are copied from the separate block into the inline area, and the block
    /// (capacity + 1 chars) is released through yv. In every case the yx field then becomes 7 and
    /// zj records _Newsize. Example: yx 20 and _Newsize 3 move 3 chars inline, release 21 chars and
    /// leave yx at 7.
    /// </summary>
    internal static unsafe void xc(std.aw* _This, [MarshalAs(UnmanagedType.U1)] bool _Built, ulong _Newsize) {
        char* _Ptr;
        // With _Built false nothing is freed and only the fields are reset; xe uses this on an
        // object whose block has just been handed over.
        if (!_Built) {
        } else if (8 <= (ulong)*(long*)yx((std.bq*)_This)) {
            // The block pointer is saved before aft tears down the pointer slot, because the
            // inline chars are about to occupy the same bytes.
            _Ptr = *(char**)yy((std.bq*)_This);
            aft(ws((std.bq*)_This), afs((char**)yy((std.bq*)_This)));
            // Nothing is copied when the new size is zero.
            if (0uL < _Newsize) {
                sb((char*)yy((std.bq*)_This), afu(_Ptr), _Newsize);
            }

            // Releases capacity + 1 chars; the extra one is room for the terminator.
            yv(ws((std.bq*)_This), _Ptr, (ulong)(*(long*)yx((std.bq*)_This) + 1));
        }

        *(long*)yx((std.bq*)_This) = 7L;
        // zj records the size. _Newsize has to be 7 or less here for the chars to fit inline; zi
        // passes at most 7 and xe passes 0.
        zj(_This, _Newsize);
    }

    /// <summary>
    /// Assigns _Count copies of _Ch. zi then grows or resets the storage and reports whether any
    /// chars are wanted. Only in that case does zk fill them from offset 0 and zj record the size.
    /// </summary>
    internal static unsafe std.aw* xd(std.aw* _This, ulong _Count, [MarshalAs(UnmanagedType.U2)] char _Ch) {
        // A count equal to jm goes to zh before anything else happens.
        if (_Count == jm) {
            zh(_This);
        }

        if (zi(_This, _Count, false)) {
            zk(_This, 0L, _Count, _Ch);
            zj(_This, _Count);
        }

        return _This;
    }

    /// <summary>
    /// Moves _Right into _This. The size and yx field are copied afterwards. Finally xc(_Right,
    /// false, 0) resets _Right to an empty inline state without freeing anything.
    /// </summary>
    internal static unsafe void xe(std.aw* _This, std.aw* _Right) {
        // Inline contents (yx below 8) are copied as size + 1 chars, including the terminator,
        // with the overlap-safe sc.
        if ((ulong)*(long*)yx((std.bq*)_Right) < 8) {
            sc((char*)yy((std.bq*)_This), (char*)yy((std.bq*)_Right), (ulong)(*(long*)bjr((std.bq*)_Right) + 1));
        } else {
            // A separate block is taken over by copying its pointer into _This's slot; _Right's
            // pointer is then nulled, so _Right no longer refers to the block.
            afv(ws((std.bq*)_This), afs((char**)yy((std.bq*)_This)), (char**)yy((std.bq*)_Right));
            *(char**)yy((std.bq*)_Right) = null;
        }

        *(long*)bjr((std.bq*)_This) = *(long*)bjr((std.bq*)_Right);
        *(long*)yx((std.bq*)_This) = *(long*)yx((std.bq*)_Right);
        // _Right's size and yx have already been copied into _This, so resetting them here loses
        // nothing.
        xc(_Right, false, 0L);
    }

    /// <summary>
    /// Narrow counterpart of xc: the threshold is 16 instead of 8 and the ze field is reset to 15.
    /// The steps are the same: copy back, release capacity + 1 bytes through zd, then record the
    /// size with zq.
    /// </summary>
    internal static unsafe void xf(std.av* _This, [MarshalAs(UnmanagedType.U1)] bool _Built, ulong _Newsize) {
        sbyte* _Ptr;
        // With _Built false any existing block is left alone; only ze and the size are reset.
        if (!_Built) {
        } else if (16 <= (ulong)*(long*)ze((std.br*)_This)) {
            _Ptr = *(sbyte**)zf((std.br*)_This);
            // The block pointer was read into _Ptr just before, because afx tears down the slot
            // whose bytes the inline data will reuse.
            afx(bjv((std.br*)_This), afw((sbyte**)zf((std.br*)_This)));
            if (0uL < _Newsize) {
                sg((sbyte*)zf((std.br*)_This), afy(_Ptr), _Newsize);
            }

            zd(bjv((std.br*)_This), _Ptr, (ulong)(*(long*)ze((std.br*)_This) + 1));
        }

        *(long*)ze((std.br*)_This) = 15L;
        zq(_This, _Newsize);
    }

    /// <summary>
    /// Lexicographic comparison of two byte ranges. The shared prefix is compared with se; when it
    /// matches, the shorter range orders first. Example: "abc" (3) against "abcd" (4) has an equal
    /// 3-byte prefix and 3 &lt; 4, so the result is -1.
    /// </summary>
    internal static unsafe int xg(sbyte* _Left, ulong _Left_size, sbyte* _Right, ulong _Right_size) {
        int _Result;
        ulong _Min_len;
        // Only the common length is compared, so neither range is read past its end.
        if (_Left_size < _Right_size) {
            _Min_len = _Left_size;
        } else {
            _Min_len = _Right_size;
        }

        int _Ans;
        ulong @__unnamed001 = _Min_len;
        _Ans = se(_Left, _Right, @__unnamed001);
        // A nonzero se result is returned as it is, not reduced to -1 or 1, so callers test only
        // its sign.
        if (_Ans != 0) {
            _Result = _Ans;
        } else if (_Left_size < _Right_size) {
            _Result = -1;
        } else if (_Left_size > _Right_size) {
            _Result = 1;
        } else {
            _Result = 0;
        }

        return _Result;
    }

    /// <summary>
    /// Measures _Ptr with sf and forwards to the three-argument xh; _Ptr must be zero-terminated.
    /// </summary>
    internal static unsafe std.av* xh(std.av* _This, sbyte* _Ptr) {
        return xh(_This, _Ptr, sf(_Ptr));
    }

    /// <summary>
    /// Forwards _Right together with 0L and jn to the four-argument xh.
    /// </summary>
    internal static unsafe std.av* xh(std.av* _This, std.av* _Right) {
        return xh(_This, _Right, 0L, jn);
    }

    /// <summary>
    /// The two-argument xi is the same as uq(_This, _Right).
    /// </summary>
    internal static unsafe std.av* xi(std.av* _This, std.av* _Right) {
        return uq(_This, _Right);
    }

    /// <summary>
    /// Narrow move, mirroring xe with a threshold of 16. Short contents are copied with sh as size
    /// + 1 bytes. Long contents are taken over by pointer, and _Right's pointer is nulled. Then bju
    /// and ze are copied and xf(_Right, false, 0) resets _Right.
    /// </summary>
    internal static unsafe void xj(std.av* _This, std.av* _Right) {
        if ((ulong)*(long*)ze((std.br*)_Right) < 16) {
            sh((sbyte*)zf((std.br*)_This), (sbyte*)zf((std.br*)_Right),
                (ulong)(*(long*)bju((std.br*)_Right) + 1));
        } else {
            afz(bjv((std.br*)_This), afw((sbyte**)zf((std.br*)_This)), (sbyte**)zf((std.br*)_Right));
            *(sbyte**)zf((std.br*)_Right) = null;
        }

        *(long*)bju((std.br*)_This) = *(long*)bju((std.br*)_Right);
        *(long*)ze((std.br*)_This) = *(long*)ze((std.br*)_Right);
        xf(_Right, false, 0L);
    }

    /// <summary>
    /// In-order successor step for cg-node iterators. If the aax link leads to a node with a zero
    /// flag, the iterator descends into it and then follows aaz links through aav as far as
    /// zero-flag nodes go. Otherwise it climbs aay links for as long as it is the aax child of its
    /// parent.
    /// </summary>
    internal static unsafe std.ct* xk(std.ct* _This) {
        // A node with a nonzero aba flag stays where it is, so stepping from the head does not
        // move the iterator.
        if (*aba(*(std.cg**)_This) != 0) {
        } else if (*aba(*(std.cg**)aax(*(std.cg**)_This)) == 0) {
            *(std.cg**)_This = aav(*(std.cg**)aax(*(std.cg**)_This));
        } else {
            // _Y holds the parent found in the last pass; the iterator ends on it.
            std.cg* _Y;
            while (true) {
                _Y = *(std.cg**)aay(*(std.cg**)_This);
                // The climb stops at a flagged parent or at the first ancestor reached from its
                // other side.
                if (*aba(_Y) != 0 || *(std.cg**)_This !=
                    *(std.cg**)aax(_Y)) {
                    break;
                }

                *(std.cg**)_This = _Y;
            }

            *(std.cg**)_This = _Y;
        }

        return _This;
    }

    /// <summary>
    /// Same successor step for bx nodes: the flag is read with aao, the descent link is aal, the
    /// leftward walk aaj follows aan, and the parent link is aam.
    /// </summary>
    internal static unsafe std.bw* xl(std.bw* _This) {
        if (*aao(*(std.bx**)_This) != 0) {
        } else if (*aao(*(std.bx**)aal(*(std.bx**)_This)) == 0) {
            *(std.bx**)_This = aaj(*(std.bx**)aal(*(std.bx**)_This));
        } else {
            std.bx* _Y;
            while (true) {
                _Y = *(std.bx**)aam(*(std.bx**)_This);
                if (*aao(_Y) != 0 || *(std.bx**)_This !=
                    *(std.bx**)aal(_Y)) {
                    break;
                }

                *(std.bx**)_This = _Y;
            }

            *(std.bx**)_This = _Y;
        }

        return _This;
    }

    /// <summary>
    /// Same successor step for ca nodes: the flag is read with aac, the descent link is zz, the
    /// leftward walk zx follows aab, and the parent link is aaa.
    /// </summary>
    internal static unsafe std.bz* xm(std.bz* _This) {
        if (*aac(*(std.ca**)_This) != 0) {
        } else if (*aac(*(std.ca**)zz(*(std.ca**)_This)) == 0) {
            *(std.ca**)_This = zx(*(std.ca**)zz(*(std.ca**)_This));
        } else {
            std.ca* _Y;
            while (true) {
                _Y = *(std.ca**)aaa(*(std.ca**)_This);
                if (*aac(_Y) != 0 || *(std.ca**)_This !=
                    *(std.ca**)zz(_Y)) {
                    break;
                }

                *(std.ca**)_This = _Y;
            }

            *(std.ca**)_This = _Y;
        }

        return _This;
    }

    /// <summary>
    /// xn, xo and xp only reinterpret the pointer; the address stays the same, so these views start
    /// at the same byte.
    /// </summary>
    internal static unsafe std.cv* xn(std.cu* _This) {
        std.cv* _Result = (std.cv*)_This;
        return _Result;
    }

    internal static unsafe std.cd* xo(std.cu* _This) {
        std.cd* _Result = (std.cd*)_This;
        return _Result;
    }

    internal static unsafe std.cb* xp(std.cv* _This) {
        std.cb* _Result = (std.cb*)_This;
        return _Result;
    }

    /// <summary>
    /// Value block of the node that an af iterator stands on, obtained from zy.
    /// </summary>
    internal static unsafe std.FixedBlock40A* xq(std.af* _This) {
        return zy(*(std.ca**)_This);
    }

    /// <summary>
    /// Stores _Pnode in the af iterator through zw.
    /// </summary>
    internal static unsafe std.af* xr(std.af* _This, std.ca* _Pnode, std.cb* _Plist) {
        zw((std.bz*)_This, _Pnode, _Plist);
        return _This;
    }

    /// <summary>
    /// Reinterprets bjk's cb pointer as the address of the head-node slot.
    /// </summary>
    internal static unsafe std.ca** bjj(std.cc* _This) {
        std.ca** _Result = (std.ca**)bjk(_This);
        return _Result;
    }

    /// <summary>
    /// Frees one node. The three link slots (xv, aah, aag) are passed to agb, whose chain ends in
    /// the empty ajq.
    /// </summary>
    internal static unsafe void xs(std.cc* _This, std.ca* _Pnode) {
        agb(aae(_This), aga(xv(_Pnode)));
        agb(aae(_This), aga(aah(_Pnode)));
        agb(aae(_This), aga(aag(_Pnode)));
        // aad then releases the node memory with a count of 1. The value block is not destroyed
        // here; acm and akp do that separately through agn.
        aad(aae(_This), _Pnode, 1L);
    }

    /// <summary>
    /// Value block of a ca node, obtained through zy.
    /// </summary>
    internal static unsafe std.FixedBlock40A* xu(std.ca* _Pnode) {
        std.FixedBlock40A* _Result = zy(_Pnode);
        return _Result;
    }

    /// <summary>
    /// The node's aab link slot, which sits at offset 0.
    /// </summary>
    internal static unsafe std.ca** xv(std.ca* _Pnode) {
        std.ca** _Result = aab(_Pnode);
        return _Result;
    }

    /// <summary>
    /// Key view of a 40-byte block, as vn uses it; _This is not read.
    /// </summary>
    internal static unsafe std.av* xw(std.bg* _This, std.FixedBlock40A* _Val) {
        std.av* _Result = agd(_Val);
        return _Result;
    }

    /// <summary>
    /// xy, xz and ya are plain casts for the cw, cx and ce chain.
    /// </summary>
    internal static unsafe std.cx* xy(std.cw* _This) {
        std.cx* _Result = (std.cx*)_This;
        return _Result;
    }

    internal static unsafe std.cd* xz(std.cw* _This) {
        std.cd* _Result = (std.cd*)_This;
        return _Result;
    }

    internal static unsafe std.ce* ya(std.cx* _This) {
        std.ce* _Result = (std.ce*)_This;
        return _Result;
    }

    /// <summary>
    /// Value block of a bx iterator's node, obtained through aak.
    /// </summary>
    internal static unsafe std.FixedBlock64A* yb(std.ag* _This) {
        return aak(*(std.bx**)_This);
    }

    /// <summary>
    /// Sets a bw iterator's node; _Plist only reaches the empty sj.
    /// </summary>
    internal static unsafe std.ag* yc(std.ag* _This, std.bx* _Pnode, std.ce* _Plist) {
        zv((std.bw*)_This, _Pnode, _Plist);
        return _This;
    }

    /// <summary>
    /// Reinterprets bjn's ce pointer as the bj head-node slot.
    /// </summary>
    internal static unsafe std.bx** bjm(std.cf* _This) {
        std.bx** _Result = (std.bx**)bjn(_This);
        return _Result;
    }

    /// <summary>
    /// Frees a bx node the same way xs does: the link slots go through agf, then one node is
    /// released through aap.
    /// </summary>
    internal static unsafe void yd(std.cf* _This, std.bx* _Pnode) {
        agf(aaq(_This), age(yg(_Pnode)));
        agf(aaq(_This), age(aat(_Pnode)));
        agf(aaq(_This), age(aas(_Pnode)));
        aap(aaq(_This), _Pnode, 1L);
    }

    /// <summary>
    /// 64-byte value block of a bx node, obtained through aak.
    /// </summary>
    internal static unsafe std.FixedBlock64A* yf(std.bx* _Pnode) {
        std.FixedBlock64A* _Result = aak(_Pnode);
        return _Result;
    }

    /// <summary>
    /// aan slot of a bx node, at offset 0.
    /// </summary>
    internal static unsafe std.bx** yg(std.bx* _Pnode) {
        std.bx** _Result = aan(_Pnode);
        return _Result;
    }

    /// <summary>
    /// Key view of a 64-byte block: the start of the block reinterpreted as std.av.
    /// </summary>
    internal static unsafe std.av* yh(std.bj* _This, std.FixedBlock64A* _Val) {
        std.av* _Result = agh(_Val);
        return _Result;
    }

    internal static unsafe std.cz* yj(std.cy* _This) {
        std.cz* _Result = (std.cz*)_This;
        return _Result;
    }

    internal static unsafe std.ch* yk(std.cz* _This) {
        std.ch* _Result = (std.ch*)_This;
        return _Result;
    }

    /// <summary>
    /// Value pointer of a cg iterator's node, obtained through aaw.
    /// </summary>
    internal static unsafe std.bl* yl(std.ah* _This) {
        return aaw(*(std.cg**)_This);
    }

    /// <summary>
    /// Sets a ct iterator's node through zu.
    /// </summary>
    internal static unsafe std.ah* ym(std.ah* _This, std.cg* _Pnode, std.ch* _Plist) {
        zu((std.ct*)_This, _Pnode, _Plist);
        return _This;
    }

    /// <summary>
    /// Reinterprets bjq's ch pointer as the bm head-node slot.
    /// </summary>
    internal static unsafe std.cg** bjp(std.ci* _This) {
        std.cg** _Result = (std.cg**)bjq(_This);
        return _Result;
    }

    /// <summary>
    /// Frees a cg node: the link slots go through agj, the node through abb.
    /// </summary>
    internal static unsafe void yn(std.ci* _This, std.cg* _Pnode) {
        agj(abc(_This), agi(yp(_Pnode)));
        agj(abc(_This), agi(abf(_Pnode)));
        agj(abc(_This), agi(abe(_Pnode)));
        abb(abc(_This), _Pnode, 1L);
    }

    /// <summary>
    /// aaz link slot of a cg node.
    /// </summary>
    internal static unsafe std.cg** yp(std.cg* _Pnode) {
        std.cg** _Result = aaz(_Pnode);
        return _Result;
    }

    internal static unsafe std.df* yr(std.de* _This) {
        std.df* _Result = (std.df*)_This;
        return _Result;
    }

    /// <summary>
    /// List pointer of cn, reached through the de, df and dh casts.
    /// </summary>
    internal static unsafe std.dh* ys(std.cn* _This) {
        std.dh* _Result = abh(yr((std.de*)_This));
        return _Result;
    }

    internal static unsafe std.co* yt(std.bs* _This) {
        std.co* _Result = (std.co*)_This;
        return _Result;
    }

    /// <summary>
    /// Releases _Count chars through abw, which passes them to sl with a factor of 2.
    /// </summary>
    internal static unsafe void yv(std.co* _This, char* _Ptr, ulong _Count) {
        abw((std.di*)_This, _Ptr, _Count);
    }

    /// <summary>
    /// Storage view of bq, obtained through bki; the same bytes hold the block pointer when the yx
    /// field is 8 or more.
    /// </summary>
    internal static unsafe std.bu._Bxty* yy(std.bq* _This) {
        return (std.bu._Bxty*)bki(_This);
    }

    /// <summary>
    /// yz and bki both reinterpret bq as bu; they differ only in the helper chain they use.
    /// </summary>
    internal static unsafe std.bu* yz(std.bq* _This) {
        std.bu* _Result = abm((std.bs*)_This);
        return _Result;
    }

    internal static unsafe std.bu* bki(std.bq* _This) {
        std.bu* _Result = bkp((std.bs*)_This);
        return _Result;
    }

    /// <summary>
    /// Allocator view of bq, obtained through bkg.
    /// </summary>
    internal static unsafe std.co* bjs(std.bq* _This) {
        std.co* _Result = bkg((std.bs*)_This);
        return _Result;
    }

    internal static unsafe std.cq* za(std.bt* _This) {
        std.cq* _Result = (std.cq*)_This;
        return _Result;
    }

    internal static unsafe std.cq* bkj(std.bt* _This) {
        std.cq* _Result = (std.cq*)_This;
        return _Result;
    }

    /// <summary>
    /// Copy construction of a cs allocator: zt returns _This without copying anything.
    /// </summary>
    internal static unsafe std.cs* zc(std.cs* _This, std.cs* _Al) {
        zt(_This, _Al);
        return _This;
    }

    /// <summary>
    /// Releases _Count bytes through aby, which calls sl with factor 1.
    /// </summary>
    internal static unsafe void zd(std.cq* _This, sbyte* _Ptr, ulong _Count) {
        aby((std.cs*)_This, _Ptr, _Count);
    }

    /// <summary>
    /// Storage view of br, holding inline bytes or a block pointer depending on the ze field.
    /// </summary>
    internal static unsafe std.bv._Bxty* zf(std.br* _This) {
        return (std.bv._Bxty*)bkl(_This);
    }

    internal static unsafe std.bv* zg(std.br* _This) {
        std.bv* _Result = abo((std.bt*)_This);
        return _Result;
    }

    internal static unsafe std.bv* bkl(std.br* _This) {
        std.bv* _Result = bkq((std.bt*)_This);
        return _Result;
    }

    /// <summary>
    /// Prepares an aw object for _Newsize chars. Above abs (the size limit) zh is called. When the
    /// yx field is smaller than _Newsize, abq reallocates and keeps the current bjr count.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool zi(std.aw* _This, ulong _Newsize,
        [MarshalAs(UnmanagedType.U1)] bool _Trim) {
        if (abs(_This) < _Newsize) {
            zh(_This);
        }

        ulong num;
        // yx is compared directly with the requested size: any size above it needs a larger block.
        if ((ulong)*(long*)yx((std.bq*)_This) < _Newsize) {
            abq(_This, _Newsize, (ulong)(*(long*)bjr((std.bq*)_This)));
        } else if (_Trim && _Newsize < 8) {
            if (_Newsize <
                (ulong)(*(long*)bjr((std.bq*)_This))) {
                num = _Newsize;
            } else {
                num = (ulong)(*(long*)bjr((std.bq*)_This));
            }

            xc(_This, true, num);
        } else if (_Newsize == 0) {
            zj(_This, 0L);
        }

        // The caller, xd, fills chars only when this is true, that is, for any nonzero _Newsize.
        return 0uL < _Newsize;
    }

    /// <summary>
    /// Truncates an aw object at _Off: abp checks _Off against the wr count and calls adz when _Off
    /// is larger, then zj records _Off as the new size.
    /// </summary>
    internal static unsafe std.aw* zl(std.aw* _This, ulong _Off) {
        abp(_This, _Off);
        zj(_This, _Off);
        return _This;
    }

    /// <summary>
    /// Narrow offset check: an _Off larger than the wx count goes to abt. An _Off equal to the
    /// count is allowed, because it names the end.
    /// </summary>
    internal static unsafe void zm(std.av* _This, ulong _Off) {
        if ((ulong)*(long*)wx((std.br*)_This) < _Off) {
            abt(_This);
        }
    }

    /// <summary>
    /// Narrow counterpart of zi, with threshold 16 and size limit abv. abu reallocates, xf moves
    /// contents inline and zq records size 0.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool zp(std.av* _This, ulong _Newsize,
        [MarshalAs(UnmanagedType.U1)] bool _Trim) {
        if (abv(_This) < _Newsize) {
            zn(_This);
        }

        ulong num;
        if ((ulong)*(long*)ze((std.br*)_This) < _Newsize) {
            abu(_This, _Newsize, (ulong)(*(long*)bju((std.br*)_This)));
        } else if (_Trim && _Newsize < 16) {
            if (_Newsize <
                (ulong)(*(long*)bju((std.br*)_This))) {
                num = _Newsize;
            } else {
                num = (ulong)(*(long*)bju((std.br*)_This));
            }

            xf(_This, true, num);
        } else if (_Newsize == 0) {
            zq(_This, 0L);
        }

        return 0uL < _Newsize;
    }

    /// <summary>
    /// Clamps a requested count to what remains after _Off. Example: with a count of 10 and _Off 4,
    /// _Size 100 gives 6 and _Size 3 gives 3.
    /// </summary>
    internal static unsafe ulong zr(std.av* _This, ulong _Off, ulong _Size) {
        ulong _Result;
        // _Off must not exceed the count, or this unsigned subtraction wraps to a huge value.
        ulong _Max_size = (ulong)*(long*)wx((std.br*)_This) - _Off;
        if (_Size <= _Max_size) {
            _Result = _Size;
        } else {
            _Result = _Max_size;
        }

        return _Result;
    }

    /// <summary>
    /// Truncates a narrow object at _Off after zm has checked it.
    /// </summary>
    internal static unsafe std.av* zs(std.av* _This, ulong _Off) {
        zm(_This, _Off);
        zq(_This, _Off);
        return _This;
    }

    /// <summary>
    /// Copy construction of cs that copies nothing and returns _This.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.cs* zt(std.cs* _This, std.cs* @__unnamed000) {
        return _This;
    }

    /// <summary>
    /// Iterator construction for cg nodes: stores the node pointer; _Plist goes to the empty sj.
    /// </summary>
    internal static unsafe std.ct* zu(std.ct* _This, std.cg* _Pnode, std.ch* _Plist) {
        *(std.cg**)_This = _Pnode;
        sj((std._Iterator_base0*)_This, _Plist);
        return _This;
    }

    /// <summary>
    /// Iterator construction for bx nodes, with the same pattern.
    /// </summary>
    internal static unsafe std.bw* zv(std.bw* _This, std.bx* _Pnode, std.ce* _Plist) {
        *(std.bx**)_This = _Pnode;
        sj((std._Iterator_base0*)_This, _Plist);
        return _This;
    }

    /// <summary>
    /// Iterator construction for ca nodes, with the same pattern.
    /// </summary>
    internal static unsafe std.bz* zw(std.bz* _This, std.ca* _Pnode, std.cb* _Plist) {
        *(std.ca**)_This = _Pnode;
        sj((std._Iterator_base0*)_This, _Plist);
        return _This;
    }

    /// <summary>
    /// Follows aab links from _Pnode for as long as they lead to nodes whose aac flag is zero, and
    /// returns the last such node. _Pnode itself is returned when its first aab target has a
    /// nonzero flag.
    /// </summary>
    internal static unsafe std.ca* zx(std.ca* _Pnode) {
        while (*aac(*(std.ca**)aab(_Pnode)) == 0) {
            _Pnode = *(std.ca**)aab(_Pnode);
        }

        return _Pnode;
    }

    /// <summary>
    /// The aab link is the node's first field, so the node pointer doubles as the address of that
    /// slot.
    /// </summary>
    internal static unsafe std.ca** aab(std.ca* _Pnode) {
        std.ca** _Result = (std.ca**)_Pnode;
        return _Result;
    }

    /// <summary>
    /// Releases _Count ca nodes through acb, which passes 72 to sl. aes allocates with the same 72
    /// through sk, so the two constants have to stay equal.
    /// </summary>
    internal static unsafe void aad(std.dj* _This, std.ca* _Ptr, ulong _Count) {
        acb((std.dv*)_This, _Ptr, _Count);
    }

    internal static unsafe std.cb* bjk(std.cc* _This) {
        std.cb* _Result = bka(bjy((std.cu*)_This));
        return _Result;
    }

    /// <summary>
    /// Allocator view of cc, obtained through the xn and aca casts.
    /// </summary>
    internal static unsafe std.dj* aae(std.cc* _This) {
        std.dj* _Result = aca(xn((std.cu*)_This));
        return _Result;
    }

    /// <summary>
    /// Stores the node returned by acd into the head slot.
    /// </summary>
    internal static unsafe void aaf(std.cc* _This) {
        *(std.ca**)vj(_This) = acd(_This);
    }

    internal static unsafe std.ca** aag(std.ca* _Pnode) {
        std.ca** _Result = zz(_Pnode);
        return _Result;
    }

    internal static unsafe std.ca** aah(std.ca* _Pnode) {
        std.ca** _Result = aaa(_Pnode);
        return _Result;
    }

    /// <summary>
    /// Clears a bg tree. The head's aaa, aab and zz links are then pointed back at the head, and
    /// the count at acc is set to 0.
    /// </summary>
    internal static unsafe void aai(std.bg* _This) {
        // Every node under the root read through acj is erased first; resetting the links before
        // this would lose the root before it is freed.
        acm(_This, *(std.ca**)acj(_This));
        *(std.ca**)acj(_This) = *(std.ca**)vj((std.cc*)_This);
        *(std.ca**)vp(_This) = *(std.ca**)vj((std.cc*)_This);
        *(std.ca**)ack(_This) = *(std.ca**)vj((std.cc*)_This);
        *(long*)acc((std.cc*)_This) = 0L;
    }

    /// <summary>
    /// Walks aan links while they lead to zero-flag bx nodes and returns the last one.
    /// </summary>
    internal static unsafe std.bx* aaj(std.bx* _Pnode) {
        while (*aao(*(std.bx**)aan(_Pnode)) == 0) {
            _Pnode = *(std.bx**)aan(_Pnode);
        }

        return _Pnode;
    }

    /// <summary>
    /// aan slot of a bx node, at offset 0.
    /// </summary>
    internal static unsafe std.bx** aan(std.bx* _Pnode) {
        std.bx** _Result = (std.bx**)_Pnode;
        return _Result;
    }

    /// <summary>
    /// Releases _Count bx nodes through aco, which passes 96 to sl; aet allocates with the same 96.
    /// </summary>
    internal static unsafe void aap(std.dk* _This, std.bx* _Ptr, ulong _Count) {
        aco((std.dw*)_This, _Ptr, _Count);
    }

    internal static unsafe std.ce* bjn(std.cf* _This) {
        std.ce* _Result = bkd(bkb((std.cw*)_This));
        return _Result;
    }

    /// <summary>
    /// Allocator view of cf, obtained through xy and acn.
    /// </summary>
    internal static unsafe std.dk* aaq(std.cf* _This) {
        std.dk* _Result = acn(xy((std.cw*)_This));
        return _Result;
    }

    /// <summary>
    /// Stores the node returned by acq into the bj head slot.
    /// </summary>
    internal static unsafe void aar(std.cf* _This) {
        *(std.bx**)vv(_This) = acq(_This);
    }

    internal static unsafe std.bx** aas(std.bx* _Pnode) {
        std.bx** _Result = aal(_Pnode);
        return _Result;
    }

    internal static unsafe std.bx** aat(std.bx* _Pnode) {
        std.bx** _Result = aam(_Pnode);
        return _Result;
    }

    /// <summary>
    /// Clears a bj tree the same way aai does: acz erases from the root, the head's three links are
    /// reset to the head, and the count at acp becomes 0.
    /// </summary>
    internal static unsafe void aau(std.bj* _This) {
        acz(_This, *(std.bx**)acw(_This));
        *(std.bx**)acw(_This) = *(std.bx**)vv((std.cf*)_This);
        *(std.bx**)wb(_This) = *(std.bx**)vv((std.cf*)_This);
        *(std.bx**)acx(_This) = *(std.bx**)vv((std.cf*)_This);
        *(long*)acp((std.cf*)_This) = 0L;
    }

    /// <summary>
    /// Walks aaz links over zero-flag cg nodes.
    /// </summary>
    internal static unsafe std.cg* aav(std.cg* _Pnode) {
        while (*aba(*(std.cg**)aaz(_Pnode)) == 0) {
            _Pnode = *(std.cg**)aaz(_Pnode);
        }

        return _Pnode;
    }

    internal static unsafe std.cg** aaz(std.cg* _Pnode) {
        std.cg** _Result = (std.cg**)_Pnode;
        return _Result;
    }

    /// <summary>
    /// Releases _Count cg nodes through adb, which passes 72 to sl; aeu allocates with 72.
    /// </summary>
    internal static unsafe void abb(std.dl* _This, std.cg* _Ptr, ulong _Count) {
        adb((std.dx*)_This, _Ptr, _Count);
    }

    internal static unsafe std.ch* bjq(std.ci* _This) {
        std.ch* _Result = bkf(bke((std.cy*)_This));
        return _Result;
    }

    internal static unsafe std.dl* abc(std.ci* _This) {
        std.dl* _Result = ada(yj((std.cy*)_This));
        return _Result;
    }

    /// <summary>
    /// Stores the node returned by ade into the bm head slot.
    /// </summary>
    internal static unsafe void abd(std.ci* _This) {
        *(std.cg**)wi(_This) = ade(_This);
    }

    internal static unsafe std.cg** abe(std.cg* _Pnode) {
        std.cg** _Result = aax(_Pnode);
        return _Result;
    }

    internal static unsafe std.cg** abf(std.cg* _Pnode) {
        std.cg** _Result = aay(_Pnode);
        return _Result;
    }

    /// <summary>
    /// Clears a bm tree: ado erases from the root, the head links are reset to the head, and the
    /// count at adc is zeroed.
    /// </summary>
    internal static unsafe void abg(std.bm* _This) {
        ado(_This, *(std.cg**)adl(_This));
        *(std.cg**)adl(_This) = *(std.cg**)wi((std.ci*)_This);
        *(std.cg**)wm(_This) = *(std.cg**)wi((std.ci*)_This);
        *(std.cg**)adm(_This) = *(std.cg**)wi((std.ci*)_This);
        *(long*)adc((std.ci*)_This) = 0L;
    }

    internal static unsafe std.dh* abh(std.df* _This) {
        std.dh* _Result = (std.dh*)_This;
        return _Result;
    }

    /// <summary>
    /// abi negates abj, which compares dg node pointers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool abi(std.al* _This, std.al* _Right) {
        return !abj(_This, _Right);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool abj(std.al* _This, std.al* _Right) {
        return *(std.dg**)_This == *(std.dg**)_Right;
    }

    internal static unsafe std.dg** abk(std.dg* _Pnode) {
        std.dg** _Result = adt(_Pnode);
        return _Result;
    }

    /// <summary>
    /// Address of the head's adt link for am.
    /// </summary>
    internal static unsafe std.dg** abl(std.am* _This) {
        std.dg** _Result = abk(*(std.dg**)adu((std.cn*)_This));
        return _Result;
    }

    internal static unsafe std.bu* abm(std.bs* _This) {
        std.bu* _Result = (std.bu*)_This;
        return _Result;
    }

    internal static unsafe std.bu* bkp(std.bs* _This) {
        std.bu* _Result = (std.bu*)_This;
        return _Result;
    }

    internal static unsafe std.co* bkg(std.bs* _This) {
        std.co* _Result = (std.co*)_This;
        return _Result;
    }

    /// <summary>
    /// Allocator copy that copies nothing, through abx.
    /// </summary>
    internal static unsafe std.di* abn(std.di* _This, std.di* _Al) {
        abx(_This, _Al);
        return _This;
    }

    internal static unsafe std.bv* abo(std.bt* _This) {
        std.bv* _Result = (std.bv*)_This;
        return _Result;
    }

    internal static unsafe std.bv* bkq(std.bt* _This) {
        std.bv* _Result = (std.bv*)_This;
        return _Result;
    }

    /// <summary>
    /// Calls adz when _Off is beyond the wr count; an _Off equal to the count is allowed.
    /// </summary>
    internal static unsafe void abp(std.aw* _This, ulong _Off) {
        if ((ulong)*(long*)wr((std.bq*)_This) < _Off) {
            adz(_This);
        }
    }

    /// <summary>
    /// Clamps _Size to the count minus _Off; for example, a count of 8, _Off 5 and _Size 10 give 3.
    /// _Off must not exceed the count.
    /// </summary>
    internal static unsafe ulong abr(std.aw* _This, ulong _Off, ulong _Size) {
        ulong _Result;
        ulong _Max_size = (ulong)*(long*)wr((std.bq*)_This) - _Off;
        if (_Size <= _Max_size) {
            _Result = _Size;
        } else {
            _Result = _Max_size;
        }

        return _Result;
    }

    /// <summary>
    /// Size limit for aw: the allocator limit from adv minus one, but never less than 1.
    /// </summary>
    internal static unsafe ulong abs(std.aw* _This) {
        ulong @__retval;
        ulong _Max_size;
        std._Nil __unnamed000 = new std._Nil();
        _Max_size = adv(bjs((std.bq*)_This), __unnamed000);
        ulong _2;
        // The limit arrives as long.MaxValue (through aeo and aev), so the result is
        // 9223372036854775806; a limit of 0 or 1 would give 1.
        if (_Max_size <= 1) {
            _2 = 1;
        } else {
            _2 = _Max_size - 1;
        }

        @__retval = _2;
        return @__retval;
    }

    /// <summary>
    /// Narrow counterpart: the limit from adx is ulong.MaxValue (through aep and aew), so the
    /// result is ulong.MaxValue - 1.
    /// </summary>
    internal static unsafe ulong abv(std.av* _This) {
        ulong @__retval;
        ulong _Max_size;
        std._Nil __unnamed000 = new std._Nil();
        _Max_size = adx(wy((std.br*)_This), __unnamed000);
        ulong _2;
        if (_Max_size <= 1) {
            _2 = 1;
        } else {
            _2 = _Max_size - 1;
        }

        @__retval = _2;
        return @__retval;
    }

    /// <summary>
    /// Release for char storage: sl receives the count and 2, the same factor aeq gives sk when it
    /// allocates.
    /// </summary>
    internal static unsafe void abw(std.di* _This, char* _Ptr, ulong _Count) {
        sl(_Ptr, _Count, 2);
    }

    /// <summary>
    /// Allocator copy construction that copies nothing.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.di* abx(std.di* _This, std.di* @__unnamed000) {
        return _This;
    }

    /// <summary>
    /// Release for byte storage with factor 1, matching aer.
    /// </summary>
    internal static unsafe void aby(std.cs* _This, sbyte* _Ptr, ulong _Count) {
        sl(_Ptr, _Count, 1);
    }

    /// <summary>
    /// Node pointer of a ct iterator.
    /// </summary>
    internal static unsafe std.cg* abz(std.ct* _This) {
        std.cg* _Result = *(std.cg**)_This;
        return _Result;
    }

    internal static unsafe std.cv* bjy(std.cu* _This) {
        std.cv* _Result = (std.cv*)_This;
        return _Result;
    }

    internal static unsafe std.cb* bka(std.cv* _This) {
        std.cb* _Result = (std.cb*)_This;
        return _Result;
    }

    internal static unsafe std.dj* aca(std.cv* _This) {
        std.dj* _Result = (std.dj*)_This;
        return _Result;
    }

    /// <summary>
    /// Releases ca nodes with factor 72.
    /// </summary>
    internal static unsafe void acb(std.dv* _This, std.ca* _Ptr, ulong _Count) {
        sl(_Ptr, _Count, 72);
    }

    /// <summary>
    /// ace, acf, acg and ach forward to zx, aec, aac and aed.
    /// </summary>
    internal static unsafe std.ca* ace(std.ca* _Pnode) {
        std.ca* _Result = zx(_Pnode);
        return _Result;
    }

    internal static unsafe std.ca* acf(std.ca* _Pnode) {
        std.ca* _Result = aec(_Pnode);
        return _Result;
    }

    internal static unsafe sbyte* acg(std.ca* _Pnode) {
        sbyte* _Result = aac(_Pnode);
        return _Result;
    }

    internal static unsafe sbyte* ach(std.ca* _Pnode) {
        sbyte* _Result = aed(_Pnode);
        return _Result;
    }

    /// <summary>
    /// Root slot: the head's aaa link.
    /// </summary>
    internal static unsafe std.ca** acj(std.bg* _This) {
        std.ca** _Result = aah(*(std.ca**)bjj((std.cc*)_This));
        return _Result;
    }

    /// <summary>
    /// The head's zz link slot, obtained through aag.
    /// </summary>
    internal static unsafe std.ca** ack(std.bg* _This) {
        std.ca** _Result = aag(*(std.ca**)bjj((std.cc*)_This));
        return _Result;
    }

    /// <summary>
    /// Erases the subtree rooted at _Rootnode. Each node's value block is destroyed through agn
    /// (ajz with flag 0, so only us runs), and then the node itself is released with aad. The loop
    /// stops at a node whose aac flag is nonzero.
    /// </summary>
    internal static unsafe void acm(std.bg* _This, std.ca* _Rootnode) {
        std.ca* _Head = _Rootnode;
        // Each node's aag subtree is handled by recursion while the xv chain is walked in the
        // loop, so the recursion depth grows only with nested aag branches.
        while (*acg(_Head) == 0) {
            acm(_This, *(std.ca**)aag(_Head));
            // The xv link is read before the node is freed on the next lines.
            _Head = *(std.ca**)xv(_Head);
            agn(aae((std.cc*)_This), afk(xu(_Rootnode)));
            aad(aae((std.cc*)_This), _Rootnode, 1L);
            _Rootnode = _Head;
        }
    }

    internal static unsafe std.cx* bkb(std.cw* _This) {
        std.cx* _Result = (std.cx*)_This;
        return _Result;
    }

    internal static unsafe std.ce* bkd(std.cx* _This) {
        std.ce* _Result = (std.ce*)_This;
        return _Result;
    }

    internal static unsafe std.dk* acn(std.cx* _This) {
        std.dk* _Result = (std.dk*)_This;
        return _Result;
    }

    /// <summary>
    /// Releases bx nodes with factor 96.
    /// </summary>
    internal static unsafe void aco(std.dw* _This, std.bx* _Ptr, ulong _Count) {
        sl(_Ptr, _Count, 96);
    }

    internal static unsafe std.bx* acr(std.bx* _Pnode) {
        std.bx* _Result = aaj(_Pnode);
        return _Result;
    }

    internal static unsafe std.bx* acs(std.bx* _Pnode) {
        std.bx* _Result = aef(_Pnode);
        return _Result;
    }

    internal static unsafe sbyte* act(std.bx* _Pnode) {
        sbyte* _Result = aao(_Pnode);
        return _Result;
    }

    internal static unsafe sbyte* acu(std.bx* _Pnode) {
        sbyte* _Result = aeg(_Pnode);
        return _Result;
    }

    internal static unsafe std.bx** acw(std.bj* _This) {
        std.bx** _Result = aat(*(std.bx**)bjm((std.cf*)_This));
        return _Result;
    }

    internal static unsafe std.bx** acx(std.bj* _This) {
        std.bx** _Result = aas(*(std.bx**)bjm((std.cf*)_This));
        return _Result;
    }

    /// <summary>
    /// Subtree erase for bj trees, with the same pattern as acm: recurse on aas, loop along yg,
    /// destroy each 64-byte value through ago and release each node through aap.
    /// </summary>
    internal static unsafe void acz(std.bj* _This, std.bx* _Rootnode) {
        std.bx* _Head = _Rootnode;
        while (*act(_Head) == 0) {
            acz(_This, *(std.bx**)aas(_Head));
            _Head = *(std.bx**)yg(_Head);
            ago(aaq((std.cf*)_This), afj(yf(_Rootnode)));
            aap(aaq((std.cf*)_This), _Rootnode, 1L);
            _Rootnode = _Head;
        }
    }

    internal static unsafe std.cz* bke(std.cy* _This) {
        std.cz* _Result = (std.cz*)_This;
        return _Result;
    }

    internal static unsafe std.ch* bkf(std.cz* _This) {
        std.ch* _Result = (std.ch*)_This;
        return _Result;
    }

    internal static unsafe std.dl* ada(std.cz* _This) {
        std.dl* _Result = (std.dl*)_This;
        return _Result;
    }

    /// <summary>
    /// Releases cg nodes with factor 72.
    /// </summary>
    internal static unsafe void adb(std.dx* _This, std.cg* _Ptr, ulong _Count) {
        sl(_Ptr, _Count, 72);
    }

    internal static unsafe std.cg* adf(std.cg* _Pnode) {
        std.cg* _Result = aav(_Pnode);
        return _Result;
    }

    internal static unsafe std.cg* adg(std.cg* _Pnode) {
        std.cg* _Result = aei(_Pnode);
        return _Result;
    }

    /// <summary>
    /// bl value of a cg node, obtained through aaw.
    /// </summary>
    internal static unsafe std.bl* adh(std.cg* _Pnode) {
        std.bl* _Result = aaw(_Pnode);
        return _Result;
    }

    internal static unsafe sbyte* adi(std.cg* _Pnode) {
        sbyte* _Result = aba(_Pnode);
        return _Result;
    }

    internal static unsafe sbyte* adj(std.cg* _Pnode) {
        sbyte* _Result = aej(_Pnode);
        return _Result;
    }

    internal static unsafe std.cg** adl(std.bm* _This) {
        std.cg** _Result = abf(*(std.cg**)bjp((std.ci*)_This));
        return _Result;
    }

    internal static unsafe std.cg** adm(std.bm* _This) {
        std.cg** _Result = abe(*(std.cg**)bjp((std.ci*)_This));
        return _Result;
    }

    /// <summary>
    /// Subtree erase for bm trees: recurse on abe, loop along yp, destroy values through agp and
    /// release nodes through abb.
    /// </summary>
    internal static unsafe void ado(std.bm* _This, std.cg* _Rootnode) {
        std.cg* _Head = _Rootnode;
        while (*adi(_Head) == 0) {
            ado(_This, *(std.cg**)abe(_Head));
            _Head = *(std.cg**)yp(_Head);
            agp(abc((std.ci*)_This), afi(adh(_Rootnode)));
            abb(abc((std.ci*)_This), _Rootnode, 1L);
            _Rootnode = _Head;
        }
    }

    /// <summary>
    /// Pre-increment for al iterators, through aea.
    /// </summary>
    internal static unsafe std.al* adp(std.al* _This) {
        aea((std.dr*)_This);
        return _This;
    }

    /// <summary>
    /// Points an al iterator at _Pnode through aeb.
    /// </summary>
    internal static unsafe std.al* adq(std.al* _This, std.dg* _Pnode, std.dh* _Plist) {
        aeb((std.dr*)_This, _Pnode, _Plist);
        return _This;
    }

    internal static unsafe std.dg** adt(std.dg* _Pnode) {
        std.dg** _Result = (std.dg**)_Pnode;
        return _Result;
    }

    /// <summary>
    /// Node slot of cn, obtained through ys.
    /// </summary>
    internal static unsafe std.dg** adu(std.cn* _This) {
        std.dg** _Result = (std.dg**)ys(_This);
        return _Result;
    }

    /// <summary>
    /// Allocator limit for co, obtained from aeo.
    /// </summary>
    internal static unsafe ulong adv(std.co* _This, std._Nil @__unnamed000) {
        ulong _Result = aeo((std.di*)_This);
        return _Result;
    }

    /// <summary>
    /// Allocates _Count chars through aeq, which calls sk(_Count, 2, true).
    /// </summary>
    internal static unsafe char* adw(std.co* _This, ulong _Count) {
        char* _Result = aeq((std.di*)_This, _Count);
        return _Result;
    }

    /// <summary>
    /// Allocator limit for cq, which comes out as ulong.MaxValue.
    /// </summary>
    internal static unsafe ulong adx(std.cq* _This, std._Nil @__unnamed000) {
        ulong _Result = aep((std.cs*)_This);
        return _Result;
    }

    /// <summary>
    /// Allocates _Count bytes through aer, which calls sk(_Count, 1, true).
    /// </summary>
    internal static unsafe sbyte* ady(std.cq* _This, ulong _Count) {
        sbyte* _Result = aer((std.cs*)_This, _Count);
        return _Result;
    }

    /// <summary>
    /// Successor step for dg nodes, with the same shape as xk: the flag is read with aen, the
    /// descent link is adr, the leftward walk ael follows adt, and the parent link is ads.
    /// </summary>
    internal static unsafe std.dr* aea(std.dr* _This) {
        if (*aen(*(std.dg**)_This) != 0) {
        } else if (*aen(*(std.dg**)adr(*(std.dg**)_This)) == 0) {
            *(std.dg**)_This = ael(*(std.dg**)adr(*(std.dg**)_This));
        } else {
            std.dg* _Y;
            while (true) {
                _Y = *(std.dg**)ads(*(std.dg**)_This);
                if (*aen(_Y) != 0 || *(std.dg**)_This !=
                    *(std.dg**)adr(_Y)) {
                    break;
                }

                *(std.dg**)_This = _Y;
            }

            *(std.dg**)_This = _Y;
        }

        return _This;
    }

    /// <summary>
    /// Iterator construction for dg nodes.
    /// </summary>
    internal static unsafe std.dr* aeb(std.dr* _This, std.dg* _Pnode, std.dh* _Plist) {
        *(std.dg**)_This = _Pnode;
        sj((std._Iterator_base0*)_This, _Plist);
        return _This;
    }

    /// <summary>
    /// Walks zz links over zero-flag ca nodes; alh uses it when stepping backwards.
    /// </summary>
    internal static unsafe std.ca* aec(std.ca* _Pnode) {
        while (*aac(*(std.ca**)zz(_Pnode)) == 0) {
            _Pnode = *(std.ca**)zz(_Pnode);
        }

        return _Pnode;
    }

    /// <summary>
    /// Allocates _Count ca nodes through aes.
    /// </summary>
    internal static unsafe std.ca* aee(std.dj* _This, ulong _Count) {
        std.ca* _Result = aes((std.dv*)_This, _Count);
        return _Result;
    }

    /// <summary>
    /// Walks aal links over zero-flag bx nodes.
    /// </summary>
    internal static unsafe std.bx* aef(std.bx* _Pnode) {
        while (*aao(*(std.bx**)aal(_Pnode)) == 0) {
            _Pnode = *(std.bx**)aal(_Pnode);
        }

        return _Pnode;
    }

    internal static unsafe std.bx* aeh(std.dk* _This, ulong _Count) {
        std.bx* _Result = aet((std.dw*)_This, _Count);
        return _Result;
    }

    /// <summary>
    /// Walks aax links over zero-flag cg nodes.
    /// </summary>
    internal static unsafe std.cg* aei(std.cg* _Pnode) {
        while (*aba(*(std.cg**)aax(_Pnode)) == 0) {
            _Pnode = *(std.cg**)aax(_Pnode);
        }

        return _Pnode;
    }

    internal static unsafe std.cg* aek(std.dl* _This, ulong _Count) {
        std.cg* _Result = aeu((std.dx*)_This, _Count);
        return _Result;
    }

    /// <summary>
    /// Walks adt links over zero-flag dg nodes.
    /// </summary>
    internal static unsafe std.dg* ael(std.dg* _Pnode) {
        while (*aen(*(std.dg**)adt(_Pnode)) == 0) {
            _Pnode = *(std.dg**)adt(_Pnode);
        }

        return _Pnode;
    }

    internal static unsafe ulong aeo(std.di* _Al) {
        ulong _Result = aev(_Al);
        return _Result;
    }

    internal static unsafe ulong aep(std.cs* _Al) {
        ulong _Result = aew(_Al);
        return _Result;
    }

    /// <summary>
    /// Requests the allocation from sk with the element factor and true; aer, aes, aet and aeu
    /// below use 1, 72, 96 and 72.
    /// </summary>
    internal static unsafe char* aeq(std.di* _This, ulong _Count) {
        char* _Result = (char*)sk(_Count, 2, true);
        return _Result;
    }

    internal static unsafe sbyte* aer(std.cs* _This, ulong _Count) {
        sbyte* _Result = (sbyte*)sk(_Count, 1, true);
        return _Result;
    }

    internal static unsafe std.ca* aes(std.dv* _This, ulong _Count) {
        std.ca* _Result = (std.ca*)sk(_Count, 72, true);
        return _Result;
    }

    internal static unsafe std.bx* aet(std.dw* _This, ulong _Count) {
        std.bx* _Result = (std.bx*)sk(_Count, 96, true);
        return _Result;
    }

    internal static unsafe std.cg* aeu(std.dx* _This, ulong _Count) {
        std.cg* _Result = (std.cg*)sk(_Count, 72, true);
        return _Result;
    }

    /// <summary>
    /// Limit reported for char storage: long.MaxValue.
    /// </summary>
    internal static unsafe ulong aev(std.di* _This) {
        ulong _Result = 9223372036854775807L;
        return _Result;
    }

    /// <summary>
    /// Limit reported for byte storage: ulong.MaxValue.
    /// </summary>
    internal static unsafe ulong aew(std.cs* _This) {
        ulong _Result = ulong.MaxValue;
        return _Result;
    }

    /// <summary>
    /// afb and the other one-line pass-throughs that follow return their argument unchanged.
    /// </summary>
    internal static unsafe std.co* afb(std.co* _Arg) {
        std.co* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Constructs bq with a given allocator: the allocator part is copied through agz, which copies
    /// nothing, and agy sets up the storage.
    /// </summary>
    internal static unsafe std.bq* afc(std.bq* _This, std.co* _Al) {
        std._One_then_variadic_args_t _Unnamed_0 = default(std._One_then_variadic_args_t);
        ahn((std.bs*)_This, _Unnamed_0, ahm(_Al));
        return _This;
    }

    internal static unsafe std.aw* afd(std.aw* _Arg) {
        std.aw* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Allocator inequality. aho returns aja's result, which is true, so afe always returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool afe(std.cq* _Left, std.cq* _Right) {
        return !aho(_Left, _Right);
    }

    internal static unsafe std.cq* aff(std.cq* _Arg) {
        std.cq* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Constructs br with a given allocator, through ahb and aha.
    /// </summary>
    internal static unsafe std.br* afg(std.br* _This, std.cq* _Al) {
        std._One_then_variadic_args_t _Unnamed_0 = default(std._One_then_variadic_args_t);
        ahq((std.bt*)_This, _Unnamed_0, ahp(_Al));
        return _This;
    }

    internal static unsafe std.av* afh(std.av* _Arg) {
        std.av* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.bl* afi(std.bl* _Val) {
        std.bl* _Result = _Val;
        return _Result;
    }

    internal static unsafe std.FixedBlock64A* afj(std.FixedBlock64A* _Val) {
        std.FixedBlock64A* _Result = _Val;
        return _Result;
    }

    internal static unsafe std.FixedBlock40A* afk(std.FixedBlock40A* _Val) {
        std.FixedBlock40A* _Result = _Val;
        return _Result;
    }

    /// <summary>
    /// Lower-bound search. The result is the first node whose key is not less than _Keyval, or the
    /// head when every key is less. Example with keys 2, 5 and 8: _Keyval 5 returns the node
    /// holding 5, 6 returns the node holding 8, and 9 returns the head.
    /// </summary>
    internal static unsafe std.ca* afl(std.bg* _This, std.av* _Keyval) {
        std.ca* _Pnode = *(std.ca**)acj(_This);
        std.ca* _Pnodeparent = *(std.ca**)bjj((std.cc*)_This);
        // A nonzero aac flag marks the end of a branch.
        while (*acg(_Pnode) == 0) {
            // A node whose key is less than _Keyval (as agw decides) sends the search down its aag
            // link.
            if (agw(_This, vn(_This, _Pnode), _Keyval)) {
                _Pnode = *(std.ca**)aag(_Pnode);
            } else {
                // Otherwise the node is remembered as the best candidate so far, and the search
                // continues down its xv link.
                _Pnodeparent = _Pnode;
                _Pnode = *(std.ca**)xv(_Pnode);
            }
        }

        return _Pnodeparent;
    }

    /// <summary>
    /// Same lower-bound search for bj, comparing through agx and following aas and yg.
    /// </summary>
    internal static unsafe std.bx* afm(std.bj* _This, std.av* _Keyval) {
        std.bx* _Pnode = *(std.bx**)acw(_This);
        std.bx* _Pnodeparent = *(std.bx**)bjm((std.cf*)_This);
        while (*act(_Pnode) == 0) {
            if (agx(_This, vz(_This, _Pnode), _Keyval)) {
                _Pnode = *(std.bx**)aas(_Pnode);
            } else {
                _Pnodeparent = _Pnode;
                _Pnode = *(std.bx**)yg(_Pnode);
            }
        }

        return _Pnodeparent;
    }

    /// <summary>
    /// Strict weak order on std.av: true when um is below 0. Equal keys give false in both
    /// directions.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool afn(std.av* _Left, std.av* _Right) {
        return um(_Left, _Right) < 0;
    }

    /// <summary>
    /// Default construction of bs: allocator through agz, then storage through agy.
    /// </summary>
    internal static unsafe std.bs* afo(std.bs* _This, std._Zero_then_variadic_args_t @__unnamed000) {
        agz((std.co*)_This);
        agy((std.bu*)_This);
        return _This;
    }

    /// <summary>
    /// Allocator copy from _Right that copies nothing.
    /// </summary>
    internal static unsafe std.cq* afp(std.cq* _This, std.cs* _Right) {
        zt((std.cs*)_This, ahr(_Right));
        return _This;
    }

    /// <summary>
    /// Builds an aq tag and calls the three-argument afq, whose body is empty.
    /// </summary>
    internal static unsafe void afq(std.cq* _Left, std.cq* _Right) {
        {
            std.aq __unnamed002 = default(std.aq);
            afq(_Left, _Right, __unnamed002);
        }
    }

    /// <summary>
    /// Default construction of bt: allocator through ahb, then storage through aha.
    /// </summary>
    internal static unsafe std.bt* afr(std.bt* _This, std._Zero_then_variadic_args_t @__unnamed000) {
        ahb((std.cq*)_This);
        aha((std.bv*)_This);
        return _This;
    }

    internal static unsafe char** afs(char** _Val) {
        char** _Result = _Val;
        return _Result;
    }

    /// <summary>
    /// Tears down the char* slot at _Ptr through ahs and ajm, which does nothing.
    /// </summary>
    internal static unsafe void aft(std.co* _This, char** _Ptr) {
        ahs((std.di*)_This, _Ptr);
    }

    internal static unsafe char* afu(char* _Ptr) {
        char* _Result = _Ptr;
        return _Result;
    }

    /// <summary>
    /// Places a copy of the char* held in _Right into the slot _Ptr, through ahu and ajn; the
    /// slot's earlier content is overwritten, not freed.
    /// </summary>
    internal static unsafe void afv(std.co* _This, char** _Ptr, char** _Right) {
        ahu((std.di*)_This, _Ptr, aht(_Right));
    }

    internal static unsafe sbyte** afw(sbyte** _Val) {
        sbyte** _Result = _Val;
        return _Result;
    }

    /// <summary>
    /// Byte-pointer slot teardown through ahv and the empty ajo.
    /// </summary>
    internal static unsafe void afx(std.cq* _This, sbyte** _Ptr) {
        ahv((std.cs*)_This, _Ptr);
    }

    internal static unsafe sbyte* afy(sbyte* _Ptr) {
        sbyte* _Result = _Ptr;
        return _Result;
    }

    /// <summary>
    /// Places the byte pointer from _Right into the slot _Ptr, through ahx and ajp.
    /// </summary>
    internal static unsafe void afz(std.cq* _This, sbyte** _Ptr, sbyte** _Right) {
        ahx((std.cs*)_This, _Ptr, ahw(_Right));
    }

    internal static unsafe std.ca** aga(std.ca** _Val) {
        std.ca** _Result = _Val;
        return _Result;
    }

    /// <summary>
    /// Link-slot teardown for ca nodes; the chain ends in the empty ajq.
    /// </summary>
    internal static unsafe void agb(std.dj* _This, std.ca** _Ptr) {
        ahy((std.dv*)_This, _Ptr);
    }

    /// <summary>
    /// Constructs cu from a cd and an allocator tag: ahz passes _Val1 through without storing it,
    /// and aib sets up the allocator and the cb part.
    /// </summary>
    internal static unsafe std.cu* agc(std.cu* _This, std._One_then_variadic_args_t __unnamed000,
        std.cd* _Val1, std._Zero_then_variadic_args_t* _Ax) {
        ahz(_Val1);
        aib((std.cv*)_This, *(std._Zero_then_variadic_args_t*)aia(_Ax));
        return _This;
    }

    /// <summary>
    /// Reinterprets a 40-byte value block as std.av, so the key must sit at offset 0.
    /// </summary>
    internal static unsafe std.av* agd(std.FixedBlock40A* _Val) {
        std.av* _Result = (std.av*)_Val;
        return _Result;
    }

    internal static unsafe std.bx** age(std.bx** _Val) {
        std.bx** _Result = _Val;
        return _Result;
    }

    internal static unsafe void agf(std.dk* _This, std.bx** _Ptr) {
        aic((std.dw*)_This, _Ptr);
    }

    /// <summary>
    /// Same construction for cw, through aid.
    /// </summary>
    internal static unsafe std.cw* agg(std.cw* _This, std._One_then_variadic_args_t __unnamed000,
        std.cd* _Val1, std._Zero_then_variadic_args_t* _Ax) {
        ahz(_Val1);
        aid((std.cx*)_This, *(std._Zero_then_variadic_args_t*)aia(_Ax));
        return _This;
    }

    internal static unsafe std.av* agh(std.FixedBlock64A* _Val) {
        std.av* _Result = (std.av*)_Val;
        return _Result;
    }

    internal static unsafe std.cg** agi(std.cg** _Val) {
        std.cg** _Result = _Val;
        return _Result;
    }

    internal static unsafe void agj(std.dl* _This, std.cg** _Ptr) {
        aie((std.dx*)_This, _Ptr);
    }

    /// <summary>
    /// Same construction for cy, through aif.
    /// </summary>
    internal static unsafe std.cy* agk(std.cy* _This, std._One_then_variadic_args_t __unnamed000,
        std.cd* _Val1, std._Zero_then_variadic_args_t* _Ax) {
        ahz(_Val1);
        aif((std.cz*)_This, *(std._Zero_then_variadic_args_t*)aia(_Ax));
        return _This;
    }

    /// <summary>
    /// Allocator copy that copies nothing.
    /// </summary>
    internal static unsafe std.co* agl(std.co* _This, std.di* _Right) {
        abx((std.di*)_This, aig(_Right));
        return _This;
    }

    /// <summary>
    /// Destroys a 40-byte value through aii, ajt and ajz with flag 0, so its memory is not freed.
    /// </summary>
    internal static unsafe void agn(std.dj* _This, std.FixedBlock40A* _Ptr) {
        aii((std.dv*)_This, _Ptr);
    }

    /// <summary>
    /// Destroys a 64-byte value the same way, through aka with flag 0.
    /// </summary>
    internal static unsafe void ago(std.dk* _This, std.FixedBlock64A* _Ptr) {
        aij((std.dw*)_This, _Ptr);
    }

    /// <summary>
    /// Destroys a bl value through akb with flag 0.
    /// </summary>
    internal static unsafe void agp(std.dl* _This, std.bl* _Ptr) {
        aik((std.dx*)_This, _Ptr);
    }

    /// <summary>
    /// Places the ca pointer from _Right into the slot _Ptr, through aim and ajw.
    /// </summary>
    internal static unsafe void agq(std.dj* _This, std.ca** _Ptr, std.ca** _Right) {
        aim((std.dv*)_This, _Ptr, ail(_Right));
    }

    internal static unsafe void agr(std.dk* _This, std.bx** _Ptr, std.bx** _Right) {
        aio((std.dw*)_This, _Ptr, ain(_Right));
    }

    internal static unsafe void ags(std.dl* _This, std.cg** _Ptr, std.cg** _Right) {
        aiq((std.dx*)_This, _Ptr, aip(_Right));
    }

    /// <summary>
    /// agu and agv run us on the start of the block, treating it as std.av.
    /// </summary>
    internal static unsafe void agu(std.FixedBlock40B* _This) {
        us((std.av*)_This);
    }

    internal static unsafe void agv(std.FixedBlock40C* _This) {
        us((std.av*)_This);
    }

    /// <summary>
    /// Key ordering for bg searches: the comparator from bjl is passed to wp, which ignores it and
    /// uses afn.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool agw(std.bg* _This, std.av* _Left, std.av* _Right) {
        return wp(bjl((std.cc*)_This), _Left, _Right);
    }

    /// <summary>
    /// Same ordering for bj, with the comparator from bjo.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool agx(std.bj* _This, std.av* _Left, std.av* _Right) {
        return wp(bjo((std.cf*)_This), _Left, _Right);
    }

    /// <summary>
    /// Default allocator construction; abx returns _This.
    /// </summary>
    internal static unsafe std.co* agz(std.co* _This) {
        abx((std.di*)_This);
        return _This;
    }

    internal static unsafe std.cq* ahb(std.cq* _This) {
        zt((std.cs*)_This);
        return _This;
    }

    /// <summary>
    /// Requests capacity _Newcap for a narrow object.
    /// </summary>
    internal static unsafe void ahc(std.av* _This, ulong _Newcap) {
        // Nothing happens when _Newcap is below the bju count or already equal to the ze field.
        if ((ulong)*(long*)bju((std.br*)_This) <= _Newcap &&
            *(long*)ze((std.br*)_This) != (long)_Newcap) {
            ulong _Oldcapacity = (ulong)(*(long*)bju((std.br*)_This));
            // zp reallocates or trims. When it reports a nonzero size, zq restores the count saved
            // before the call. Example: a count of 4, ze 15 and _Newcap 40 make zp reallocate, and
            // zq sets the count back to 4.
            if (zp(_This, _Newcap, true)) {
                zq(_This, _Oldcapacity);
            }
        }
    }

    /// <summary>
    /// xi from a zero-terminated pointer is uq with the same arguments.
    /// </summary>
    internal static unsafe std.av* xi(std.av* _This, sbyte* _Ptr) {
        std.av* _Result = uq(_This, _Ptr);
        return _Result;
    }

    /// <summary>
    /// Default allocator construction that stores nothing.
    /// </summary>
    internal static unsafe std.di* abx(std.di* _This) {
        return _This;
    }

    internal static unsafe std.cs* zt(std.cs* _This) {
        return _This;
    }

    /// <summary>
    /// Comparator of cc at the same address, obtained through bjz.
    /// </summary>
    internal static unsafe std.cd* bjl(std.cc* _This) {
        std.cd* _Result = bjz((std.cu*)_This);
        return _Result;
    }

    internal static unsafe std.cd* bjo(std.cf* _This) {
        std.cd* _Result = bkc((std.cw*)_This);
        return _Result;
    }

    /// <summary>
    /// ahd and ahe return the storage union unchanged.
    /// </summary>
    internal static unsafe std.bu._Bxty* ahd(std.bu._Bxty* _This) {
        return _This;
    }

    internal static unsafe std.bv._Bxty* ahe(std.bv._Bxty* _This) {
        return _This;
    }

    internal static unsafe std.cd* bjz(std.cu* _This) {
        std.cd* _Result = (std.cd*)_This;
        return _Result;
    }

    internal static unsafe std.cd* bkc(std.cw* _This) {
        std.cd* _Result = (std.cd*)_This;
        return _Result;
    }

    /// <summary>
    /// Inserts _Val into a bc tree by casting it to bj and calling ajd; the result lands in
    /// _Pnodevec.
    /// </summary>
    internal static unsafe std.ek* ahg(std.bc* _This, std.ek* _Pnodevec, std.FixedBlock64B* _Val) {
        ajd((std.bj*)_This, _Pnodevec, ajc(_Val));
        return _Pnodevec;
    }

    /// <summary>
    /// Insert for bb, through ajh.
    /// </summary>
    internal static unsafe std.el* ahi(std.bb* _This, std.el* _Pnodevec, std.FixedBlock40B* _Val) {
        ajh((std.bm*)_This, _Pnodevec, ajg(_Val));
        return _Pnodevec;
    }

    /// <summary>
    /// Insert for bd, through ajl.
    /// </summary>
    internal static unsafe std.em* ahk(std.bd* _This, std.em* _Pnodevec, std.FixedBlock40C* _Val) {
        ajl((std.bg*)_This, _Pnodevec, ajk(_Val));
        return _Pnodevec;
    }

    internal static unsafe std.av* ahl(std.av* _Arg) {
        std.av* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.co* ahm(std.co* _Arg) {
        std.co* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Constructs bs with an allocator argument, then initialises the storage through agy.
    /// </summary>
    internal static unsafe std.bs* ahn(std.bs* _This, std._One_then_variadic_args_t __unnamed000, std.co* _Val1) {
        agz((std.co*)_This, ahm(_Val1));
        agy((std.bu*)_This);
        return _This;
    }

    /// <summary>
    /// Allocator equality is always true, because aja returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool aho(std.cq* _Left, std.cq* _Right) {
        return aja((std.cs*)_Left, (std.cs*)_Right);
    }

    internal static unsafe std.cq* ahp(std.cq* _Arg) {
        std.cq* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Constructs bt with an allocator argument, then initialises the storage through aha.
    /// </summary>
    internal static unsafe std.bt* ahq(std.bt* _This, std._One_then_variadic_args_t __unnamed000, std.cq* _Val1) {
        ahb((std.cq*)_This, ahp(_Val1));
        aha((std.bv*)_This);
        return _This;
    }

    internal static unsafe std.cs* ahr(std.cs* _Arg) {
        std.cs* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Body is empty; the aq tag selects this overload.
    /// </summary>
    internal static unsafe void afq(std.cq* @__unnamed000, std.cq* @__unnamed001, std.aq _Unnamed_1) {
    }

    /// <summary>
    /// Slot teardown through ajm, which does nothing.
    /// </summary>
    internal static unsafe void ahs(std.di* _Al, char** _Ptr) {
        ajm(_Al, _Ptr);
    }

    internal static unsafe char** aht(char** _Arg) {
        char** _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Slot construction through ajn.
    /// </summary>
    internal static unsafe void ahu(std.di* _Al, char** _Ptr, char** _Right) {
        ajn(_Al, _Ptr, aht(_Right));
    }

    internal static unsafe void ahv(std.cs* _Al, sbyte** _Ptr) {
        ajo(_Al, _Ptr);
    }

    internal static unsafe sbyte** ahw(sbyte** _Arg) {
        sbyte** _Result = _Arg;
        return _Result;
    }

    internal static unsafe void ahx(std.cs* _Al, sbyte** _Ptr, sbyte** _Right) {
        ajp(_Al, _Ptr, ahw(_Right));
    }

    internal static unsafe void ahy(std.dv* _Al, std.ca** _Ptr) {
        ajq(_Al, _Ptr);
    }

    internal static unsafe std.cd* ahz(std.cd* _Arg) {
        std.cd* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std._Zero_then_variadic_args_t* aia(std._Zero_then_variadic_args_t* _Arg) {
        std._Zero_then_variadic_args_t* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Initialises cv by building its dj allocator (ais) and then its cb part (air).
    /// </summary>
    internal static unsafe std.cv* aib(std.cv* _This, std._Zero_then_variadic_args_t @__unnamed000) {
        ais((std.dj*)_This);
        air((std.cb*)_This);
        return _This;
    }

    internal static unsafe void aic(std.dw* _Al, std.bx** _Ptr) {
        ajr(_Al, _Ptr);
    }

    /// <summary>
    /// Same for cx: allocator through aiu, ce part through ait.
    /// </summary>
    internal static unsafe std.cx* aid(std.cx* _This, std._Zero_then_variadic_args_t @__unnamed000) {
        aiu((std.dk*)_This);
        ait((std.ce*)_This);
        return _This;
    }

    internal static unsafe void aie(std.dx* _Al, std.cg** _Ptr) {
        ajs(_Al, _Ptr);
    }

    /// <summary>
    /// Same for cz: allocator through aiw, ch part through aiv.
    /// </summary>
    internal static unsafe std.cz* aif(std.cz* _This, std._Zero_then_variadic_args_t @__unnamed000) {
        aiw((std.dl*)_This);
        aiv((std.ch*)_This);
        return _This;
    }

    internal static unsafe std.di* aig(std.di* _Arg) {
        std.di* _Result = _Arg;
        return _Result;
    }

    internal static unsafe sbyte* aih(sbyte* _Arg) {
        sbyte* _Result = _Arg;
        return _Result;
    }

    internal static unsafe void aii(std.dv* _Al, std.FixedBlock40A* _Ptr) {
        ajt(_Al, _Ptr);
    }

    internal static unsafe void aij(std.dw* _Al, std.FixedBlock64A* _Ptr) {
        aju(_Al, _Ptr);
    }

    internal static unsafe void aik(std.dx* _Al, std.bl* _Ptr) {
        ajv(_Al, _Ptr);
    }

    internal static unsafe std.ca** ail(std.ca** _Arg) {
        std.ca** _Result = _Arg;
        return _Result;
    }

    internal static unsafe void aim(std.dv* _Al, std.ca** _Ptr, std.ca** _Right) {
        ajw(_Al, _Ptr, ail(_Right));
    }

    internal static unsafe std.bx** ain(std.bx** _Arg) {
        std.bx** _Result = _Arg;
        return _Result;
    }

    internal static unsafe void aio(std.dw* _Al, std.bx** _Ptr, std.bx** _Right) {
        ajx(_Al, _Ptr, ain(_Right));
    }

    internal static unsafe std.cg** aip(std.cg** _Arg) {
        std.cg** _Result = _Arg;
        return _Result;
    }

    internal static unsafe void aiq(std.dx* _Al, std.cg** _Ptr, std.cg** _Right) {
        ajy(_Al, _Ptr, aip(_Right));
    }

    internal static unsafe std.dj* ais(std.dj* _This) {
        aix((std.dv*)_This);
        return _This;
    }

    internal static unsafe std.dk* aiu(std.dk* _This) {
        aiy((std.dw*)_This);
        return _This;
    }

    internal static unsafe std.dl* aiw(std.dl* _This) {
        aiz((std.dx*)_This);
        return _This;
    }

    internal static unsafe std.co* agz(std.co* _This, std.co* _Right) {
        abx((std.di*)_This, (std.di*)afb(_Right));
        return _This;
    }

    internal static unsafe std.cq* ahb(std.cq* _This, std.cq* _Right) {
        zt((std.cs*)_This, (std.cs*)aff(_Right));
        return _This;
    }

    internal static unsafe std.dv* aix(std.dv* _This) {
        return _This;
    }

    internal static unsafe std.dw* aiy(std.dw* _This) {
        return _This;
    }

    internal static unsafe std.dx* aiz(std.dx* _This) {
        return _This;
    }

    /// <summary>
    /// Allocator comparison that reports equal for any pair.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool aja(std.cs* @__unnamed000, std.cs* @__unnamed001) {
        return true;
    }

    internal static unsafe std.FixedBlock64B* ajc(std.FixedBlock64B* _Arg) {
        std.FixedBlock64B* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Inserts a value built from _Val into a bj tree.
    /// </summary>
    internal static unsafe std.ek* ajd(std.bj* _This, std.ek* _Pnodevec, std.FixedBlock64B* _Val) {
        // akf builds a bx node from _Val.
        std.bx* _Pnode = akf((std.cf*)_This, ajc(_Val));
        // The node and its 64-byte value go to akg with false, and the outcome is written into
        // _Pnodevec.
        akg(_This, _Pnodevec, false, yf(_Pnode), _Pnode);
        return _Pnodevec;
    }

    internal static unsafe double* aje(double* _Arg) {
        double* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.FixedBlock40B* ajg(std.FixedBlock40B* _Arg) {
        std.FixedBlock40B* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Builds a cg node with akh and passes it to aki, which writes the outcome into _Pnodevec.
    /// </summary>
    internal static unsafe std.el* ajh(std.bm* _This, std.el* _Pnodevec, std.FixedBlock40B* _Val) {
        std.cg* _Pnode = akh((std.ci*)_This, ajg(_Val));
        aki(_This, _Pnodevec, false, adh(_Pnode), _Pnode);
        return _Pnodevec;
    }

    internal static unsafe Microsoft.Applications.Telemetry.PiiKind* aji(Microsoft.Applications.Telemetry.PiiKind* _Arg) {
        Microsoft.Applications.Telemetry.PiiKind* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.FixedBlock40C* ajk(std.FixedBlock40C* _Arg) {
        std.FixedBlock40C* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Builds a ca node with akj and passes it to akk, which writes the outcome into _Pnodevec.
    /// </summary>
    internal static unsafe std.em* ajl(std.bg* _This, std.em* _Pnodevec, std.FixedBlock40C* _Val) {
        std.ca* _Pnode = akj((std.cc*)_This, ajk(_Val));
        akk(_This, _Pnodevec, false, xu(_Pnode), _Pnode);
        return _Pnodevec;
    }

    /// <summary>
    /// Empty: destroying a raw pointer slot needs no work.
    /// </summary>
    internal static unsafe void ajm(std.di* _This, char** _Ptr) {
    }

    /// <summary>
    /// Placement-stores a copy of the pointer held in _Right at _Ptr.
    /// </summary>
    internal static unsafe void ajn(std.di* _This, char** _Ptr, char** _Right) {
        // @new(8, _Ptr) just returns _Ptr, so the null branch below is taken only when _Ptr is
        // null.
        char** _Result = (char**)@new(8uL, _Ptr);
        char** _2;
        if (_Result != null) {
            *(char**)_Result = *(char**)aht(_Right);
            _2 = _Result;
        } else {
            _2 = null;
        }
    }

    internal static unsafe void ajo(std.cs* _This, sbyte** _Ptr) {
    }

    internal static unsafe void ajp(std.cs* _This, sbyte** _Ptr, sbyte** _Right) {
        sbyte** _Result = (sbyte**)@new(8uL, _Ptr);
        sbyte** _2;
        if (_Result != null) {
            *(sbyte**)_Result = *(sbyte**)ahw(_Right);
            _2 = _Result;
        } else {
            _2 = null;
        }
    }

    internal static unsafe void ajq(std.dv* _This, std.ca** _Ptr) {
    }

    internal static unsafe void ajr(std.dw* _This, std.bx** _Ptr) {
    }

    internal static unsafe void ajs(std.dx* _This, std.cg** _Ptr) {
    }

    /// <summary>
    /// Destroys the 40-byte value without freeing it, because ajz is called with flag 0.
    /// </summary>
    internal static unsafe void ajt(std.dv* _This, std.FixedBlock40A* __unnamed001) {
        ajz(__unnamed001, 0);
    }

    /// <summary>
    /// Destroys a 64-byte value without freeing it.
    /// </summary>
    internal static unsafe void aju(std.dw* _This, std.FixedBlock64A* __unnamed001) {
        aka(__unnamed001, 0);
    }

    /// <summary>
    /// Destroys a bl value without freeing it.
    /// </summary>
    internal static unsafe void ajv(std.dx* _This, std.bl* __unnamed001) {
        akb(__unnamed001, 0);
    }

    /// <summary>
    /// Placement-store of a ca pointer, the same as ajn.
    /// </summary>
    internal static unsafe void ajw(std.dv* _This, std.ca** _Ptr, std.ca** _Right) {
        std.ca** _Result = (std.ca**)@new(8uL, _Ptr);
        std.ca** _2;
        if (_Result != null) {
            *(std.ca**)_Result = *(std.ca**)ail(_Right);
            _2 = _Result;
        } else {
            _2 = null;
        }
    }

    /// <summary>
    /// Placement-store of a bx pointer.
    /// </summary>
    internal static unsafe void ajx(std.dw* _This, std.bx** _Ptr, std.bx** _Right) {
        std.bx** _Result = (std.bx**)@new(8uL, _Ptr);
        std.bx** _2;
        if (_Result != null) {
            *(std.bx**)_Result = *(std.bx**)ain(_Right);
            _2 = _Result;
        } else {
            _2 = null;
        }
    }

    /// <summary>
    /// Placement-store of a cg pointer.
    /// </summary>
    internal static unsafe void ajy(std.dx* _This, std.cg** _Ptr, std.cg** _Right) {
        std.cg** _Result = (std.cg**)@new(8uL, _Ptr);
        std.cg** _2;
        if (_Result != null) {
            *(std.cg**)_Result = *(std.cg**)aip(_Right);
            _2 = _Result;
        } else {
            _2 = null;
        }
    }

    /// <summary>
    /// Destructor entry for a 40-byte value: akc runs us on it.
    /// </summary>
    internal static unsafe void* ajz(std.FixedBlock40A* _This, uint _Flags) {
        akc(_This);
        // The 1 bit of _Flags also frees the 40 bytes with the sized delete. The callers here pass
        // 0, so the memory stays owned by the node.
        if ((_Flags & 1) != 0) {
            delete(_This, 40);
        }

        return _This;
    }

    /// <summary>
    /// Same for 64-byte values: akd destroys them, and the 1 bit frees 64 bytes.
    /// </summary>
    internal static unsafe void* aka(std.FixedBlock64A* _This, uint _Flags) {
        akd(_This);
        if ((_Flags & 1) != 0) {
            delete(_This, 64);
        }

        return _This;
    }

    /// <summary>
    /// Same for bl values, freeing 40 bytes when the 1 bit is set.
    /// </summary>
    internal static unsafe void* akb(std.bl* _This, uint _Flags) {
        ake(_This);
        if ((_Flags & 1) != 0) {
            delete(_This, 40);
        }

        return _This;
    }

    /// <summary>
    /// akc and ake run us on the start of the block, viewed as std.av.
    /// </summary>
    internal static unsafe void akc(std.FixedBlock40A* _This) {
        us((std.av*)_This);
    }

    internal static unsafe void ake(std.bl* _This) {
        us((std.av*)_This);
    }

    internal static unsafe bool* akl(bool* _Arg) {
        bool* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Pre-decrement for be iterators: alb moves the node pointer back through alh.
    /// </summary>
    internal static unsafe std.be* akm(std.be* _This) {
        alb((std.af*)_This);
        return _This;
    }

    /// <summary>
    /// Frees a ca node's link slots and its memory, like xs.
    /// </summary>
    internal static unsafe void akn(std.cc* _This, std.ca* _Pnode) {
        agb(aae(_This), aga(xv(_Pnode)));
        agb(aae(_This), aga(aah(_Pnode)));
        agb(aae(_This), aga(aag(_Pnode)));
        aad(aae(_This), _Pnode, 1L);
    }

    /// <summary>
    /// Discards a node that was built but not linked: destroys its value through agn, then releases
    /// one node with aad.
    /// </summary>
    internal static unsafe void akp(std.bg* _This, std.ca* _Newnode) {
        agn(aae((std.cc*)_This), afk(xu(_Newnode)));
        aad(aae((std.cc*)_This), _Newnode, 1L);
    }

    /// <summary>
    /// Pre-decrement for bh iterators, through alg.
    /// </summary>
    internal static unsafe std.bh* akq(std.bh* _This) {
        alc((std.ag*)_This);
        return _This;
    }

    /// <summary>
    /// Frees a bx node's link slots and its memory, like yd.
    /// </summary>
    internal static unsafe void akr(std.cf* _This, std.bx* _Pnode) {
        agf(aaq(_This), age(yg(_Pnode)));
        agf(aaq(_This), age(aat(_Pnode)));
        agf(aaq(_This), age(aas(_Pnode)));
        aap(aaq(_This), _Pnode, 1L);
    }

    /// <summary>
    /// Discards an unlinked bx node: value through ago, memory through aap.
    /// </summary>
    internal static unsafe void akt(std.bj* _This, std.bx* _Newnode) {
        ago(aaq((std.cf*)_This), afj(yf(_Newnode)));
        aap(aaq((std.cf*)_This), _Newnode, 1L);
    }

    /// <summary>
    /// Pre-decrement for bk iterators, through alf.
    /// </summary>
    internal static unsafe std.bk* aku(std.bk* _This) {
        ale((std.ah*)_This);
        return _This;
    }

    /// <summary>
    /// Comparator view of ci, obtained through ald.
    /// </summary>
    internal static unsafe std.cd* akv(std.ci* _This) {
        std.cd* _Result = ald((std.cy*)_This);
        return _Result;
    }

    /// <summary>
    /// Frees a cg node's link slots and its memory, like yn.
    /// </summary>
    internal static unsafe void akw(std.ci* _This, std.cg* _Pnode) {
        agj(abc(_This), agi(yp(_Pnode)));
        agj(abc(_This), agi(abf(_Pnode)));
        agj(abc(_This), agi(abe(_Pnode)));
        abb(abc(_This), _Pnode, 1L);
    }

    /// <summary>
    /// Key of a cg node: its bl value reinterpreted as std.av by alx.
    /// </summary>
    internal static unsafe std.av* aky(std.bm* _This, std.cg* _Pnode) {
        std.av* _Result = akz(_This, adh(_Pnode));
        return _Result;
    }

    internal static unsafe std.av* akz(std.bm* @__unnamed000, std.bl* _Source) {
        std.av* _Result = alx(_Source);
        return _Result;
    }

    /// <summary>
    /// Discards an unlinked cg node: value through agp, memory through abb.
    /// </summary>
    internal static unsafe void ala(std.bm* _This, std.cg* _Newnode) {
        agp(abc((std.ci*)_This), afi(adh(_Newnode)));
        abb(abc((std.ci*)_This), _Newnode, 1L);
    }

    /// <summary>
    /// alb and alc step ca and bx iterators backwards, through alh and alg.
    /// </summary>
    internal static unsafe std.af* alb(std.af* _This) {
        alh((std.bz*)_This);
        return _This;
    }

    internal static unsafe std.ag* alc(std.ag* _This) {
        alg((std.bw*)_This);
        return _This;
    }

    internal static unsafe std.cd* ald(std.cy* _This) {
        std.cd* _Result = (std.cd*)_This;
        return _Result;
    }

    internal static unsafe std.ah* ale(std.ah* _This) {
        alf((std.ct*)_This);
        return _This;
    }

    /// <summary>
    /// Predecessor step for cg-node iterators. From a node whose aba flag is nonzero (the head) it
    /// moves to the node in the aax link. If the aaz link leads to a zero-flag node, it descends
    /// there and walks aax links down through aei. Otherwise it climbs aay links for as long as it
    /// is the aaz child of its parent.
    /// </summary>
    internal static unsafe std.ct* alf(std.ct* _This) {
        std.cg* _Y;
        if (*aba(*(std.cg**)_This) != 0) {
            *(std.cg**)_This = *(std.cg**)aax(*(std.cg**)_This);
        } else if (*aba(*(std.cg**)aaz(*(std.cg**)_This)) == 0) {
            *(std.cg**)_This = aei(*(std.cg**)aaz(*(std.cg**)_This));
        } else {
            // Each pass moves one level up; the loop ends at a flagged parent or at the first
            // ancestor reached from its other side.
            while (true) {
                _Y = *(std.cg**)aay(*(std.cg**)_This);
                if (*aba(_Y) != 0 || *(std.cg**)_This !=
                    *(std.cg**)aaz(_Y)) {
                    break;
                }

                *(std.cg**)_This = _Y;
            }

            // After the climb the iterator moves to that parent _Y, unless the node it stands on
            // has a nonzero flag.
            if (*aba(*(std.cg**)_This) != 0) {
            } else {
                *(std.cg**)_This = _Y;
            }
        }

        return _This;
    }

    /// <summary>
    /// Predecessor step for bx nodes: the flag is read with aao, the head jump uses aal, the
    /// descent uses aan and aef, and the parent link is aam.
    /// </summary>
    internal static unsafe std.bw* alg(std.bw* _This) {
        std.bx* _Y;
        if (*aao(*(std.bx**)_This) != 0) {
            *(std.bx**)_This = *(std.bx**)aal(*(std.bx**)_This);
        } else if (*aao(*(std.bx**)aan(*(std.bx**)_This)) == 0) {
            *(std.bx**)_This = aef(*(std.bx**)aan(*(std.bx**)_This));
        } else {
            while (true) {
                _Y = *(std.bx**)aam(*(std.bx**)_This);
                if (*aao(_Y) != 0 || *(std.bx**)_This !=
                    *(std.bx**)aan(_Y)) {
                    break;
                }

                *(std.bx**)_This = _Y;
            }

            if (*aao(*(std.bx**)_This) != 0) {
            } else {
                *(std.bx**)_This = _Y;
            }
        }

        return _This;
    }

    /// <summary>
    /// Predecessor step for ca nodes: the flag is read with aac, the head jump uses zz, the descent
    /// uses aab and aec, and the parent link is aaa.
    /// </summary>
    internal static unsafe std.bz* alh(std.bz* _This) {
        std.ca* _Y;
        if (*aac(*(std.ca**)_This) != 0) {
            *(std.ca**)_This = *(std.ca**)zz(*(std.ca**)_This);
        } else if (*aac(*(std.ca**)aab(*(std.ca**)_This)) == 0) {
            *(std.ca**)_This = aec(*(std.ca**)aab(*(std.ca**)_This));
        } else {
            while (true) {
                _Y = *(std.ca**)aaa(*(std.ca**)_This);
                if (*aac(_Y) != 0 || *(std.ca**)_This !=
                    *(std.ca**)aab(_Y)) {
                    break;
                }

                *(std.ca**)_This = _Y;
            }

            if (*aac(*(std.ca**)_This) != 0) {
            } else {
                *(std.ca**)_This = _Y;
            }
        }

        return _This;
    }

    /// <summary>
    /// Constructs a 64-byte value at _Ptr from _Val, through amk and amw.
    /// </summary>
    internal static unsafe void ali(std.dk* _This, std.FixedBlock64A* _Ptr, std.FixedBlock64B* _Val) {
        amk((std.dw*)_This, _Ptr, ajc(_Val));
    }

    internal static unsafe std.FixedBlock64A* alj(std.FixedBlock64A* _Arg) {
        std.FixedBlock64A* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Constructs a bl value at _Ptr, through amo and amx.
    /// </summary>
    internal static unsafe void aln(std.dl* _This, std.bl* _Ptr, std.FixedBlock40B* _Val) {
        amo((std.dx*)_This, _Ptr, ajg(_Val));
    }

    internal static unsafe std.bl* alo(std.bl* _Arg) {
        std.bl* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Constructs a 40-byte value at _Ptr, through ams and amy.
    /// </summary>
    internal static unsafe void als(std.dj* _This, std.FixedBlock40A* _Ptr, std.FixedBlock40C* _Val) {
        ams((std.dv*)_This, _Ptr, ajk(_Val));
    }

    internal static unsafe std.FixedBlock40A* alt(std.FixedBlock40A* _Arg) {
        std.FixedBlock40A* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Reinterprets a bl value as std.av, the key at its start.
    /// </summary>
    internal static unsafe std.av* alx(std.bl* _Val) {
        std.av* _Result = (std.av*)_Val;
        return _Result;
    }

    /// <summary>
    /// aly, alz and ama report the allocator limit of each node family, reached through amb/amc/amd
    /// and ame/amf/amg, which end in the fixed constants below.
    /// </summary>
    internal static unsafe ulong aly(std.bg* _This) {
        std._Nil @__unnamed000 = new std._Nil();
        ulong _Result = amb(bkm((std.cc*)_This), @__unnamed000);
        return _Result;
    }

    internal static unsafe ulong alz(std.bj* _This) {
        std._Nil @__unnamed000 = new std._Nil();
        ulong _Result = amc(bkn((std.cf*)_This), @__unnamed000);
        return _Result;
    }

    internal static unsafe ulong ama(std.bm* _This) {
        std._Nil @__unnamed000 = new std._Nil();
        ulong _Result = amd(bko((std.ci*)_This), @__unnamed000);
        return _Result;
    }

    internal static unsafe ulong amb(std.dj* _This, std._Nil @__unnamed000) {
        ulong _Result = ame((std.dv*)_This);
        return _Result;
    }

    internal static unsafe std.dj* bkm(std.cc* _This) {
        std.dj* _Result = bkr(bjy((std.cu*)_This));
        return _Result;
    }

    internal static unsafe ulong amc(std.dk* _This, std._Nil @__unnamed000) {
        ulong _Result = amf((std.dw*)_This);
        return _Result;
    }

    internal static unsafe std.dk* bkn(std.cf* _This) {
        std.dk* _Result = bks(bkb((std.cw*)_This));
        return _Result;
    }

    internal static unsafe ulong amd(std.dl* _This, std._Nil @__unnamed000) {
        ulong _Result = amg((std.dx*)_This);
        return _Result;
    }

    internal static unsafe std.dl* bko(std.ci* _This) {
        std.dl* _Result = bku(bke((std.cy*)_This));
        return _Result;
    }

    internal static unsafe std.dj* bkr(std.cv* _This) {
        std.dj* _Result = (std.dj*)_This;
        return _Result;
    }

    internal static unsafe ulong ame(std.dv* _Al) {
        ulong _Result = amh(_Al);
        return _Result;
    }

    internal static unsafe std.dk* bks(std.cx* _This) {
        std.dk* _Result = (std.dk*)_This;
        return _Result;
    }

    internal static unsafe ulong amf(std.dw* _Al) {
        ulong _Result = ami(_Al);
        return _Result;
    }

    internal static unsafe std.dl* bku(std.cz* _This) {
        std.dl* _Result = (std.dl*)_This;
        return _Result;
    }

    internal static unsafe ulong amg(std.dx* _Al) {
        ulong _Result = amj(_Al);
        return _Result;
    }

    internal static unsafe ulong amh(std.dv* _This) {
        ulong _Result = 256204778801521550L;
        return _Result;
    }

    internal static unsafe ulong ami(std.dw* _This) {
        ulong _Result = 192153584101141162L;
        return _Result;
    }

    internal static unsafe ulong amj(std.dx* _This) {
        ulong _Result = 256204778801521550L;
        return _Result;
    }

    /// <summary>
    /// Forwards construction of a 64-byte value to amw.
    /// </summary>
    internal static unsafe void amk(std.dw* _Al, std.FixedBlock64A* _Ptr, std.FixedBlock64B* _Args) {
        amw(_Al, _Ptr, ajc(_Args));
    }

    /// <summary>
    /// Returns _Node unchanged; the other arguments are not used.
    /// </summary>
    internal static unsafe std.bx* aml(std.bj* @__unnamed001, std.bx* _Node, std.FixedBlock64A* @__unnamed002) {
        std.bx* _Result = _Node;
        return _Result;
    }

    internal static unsafe std.bh* amm(std.bh* _Arg) {
        std.bh* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.bh* amn(std.bh* _Arg) {
        std.bh* _Result = _Arg;
        return _Result;
    }

    internal static unsafe void amo(std.dx* _Al, std.bl* _Ptr, std.FixedBlock40B* _Args) {
        amx(_Al, _Ptr, ajg(_Args));
    }

    internal static unsafe std.cg* amp(std.bm* @__unnamed001, std.cg* _Node, std.bl* @__unnamed002) {
        std.cg* _Result = _Node;
        return _Result;
    }

    internal static unsafe std.bk* amq(std.bk* _Arg) {
        std.bk* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.bk* amr(std.bk* _Arg) {
        std.bk* _Result = _Arg;
        return _Result;
    }

    internal static unsafe void ams(std.dv* _Al, std.FixedBlock40A* _Ptr, std.FixedBlock40C* _Args) {
        amy(_Al, _Ptr, ajk(_Args));
    }

    internal static unsafe std.ca* amt(std.bg* @__unnamed001, std.ca* _Node, std.FixedBlock40A* @__unnamed002) {
        std.ca* _Result = _Node;
        return _Result;
    }

    internal static unsafe std.be* amu(std.be* _Arg) {
        std.be* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.be* amv(std.be* _Arg) {
        std.be* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Constructs a 64-byte value in place at _Ptr; nothing is allocated here.
    /// </summary>
    internal static unsafe void amw(std.dw* _Al, std.FixedBlock64A* _Ptr, std.FixedBlock64B* _Args) {
        // @new(64, _Ptr) returns _Ptr unchanged.
        std.FixedBlock64A* _Result = (std.FixedBlock64A*)@new(64uL, _Ptr);
        std.FixedBlock64A* _2;
        // amz builds the value from _Args only when _Ptr was not null.
        if (_Result != null) {
            _2 = amz(_Result, ajc(_Args));
        } else {
            _2 = null;
        }
    }

    /// <summary>
    /// Constructs a bl value in the 40 bytes at _Ptr, through ana.
    /// </summary>
    internal static unsafe void amx(std.dx* _Al, std.bl* _Ptr, std.FixedBlock40B* _Args) {
        std.bl* _Result = (std.bl*)@new(40uL, _Ptr);
        std.bl* _2;
        if (_Result != null) {
            _2 = ana(_Result, ajg(_Args));
        } else {
            _2 = null;
        }
    }

    /// <summary>
    /// Constructs a 40-byte value at _Ptr, through anb.
    /// </summary>
    internal static unsafe void amy(std.dv* _Al, std.FixedBlock40A* _Ptr, std.FixedBlock40C* _Args) {
        std.FixedBlock40A* _Result = (std.FixedBlock40A*)@new(40uL, _Ptr);
        std.FixedBlock40A* _2;
        if (_Result != null) {
            _2 = anb(_Result, ajk(_Args));
        } else {
            _2 = null;
        }
    }

    /// <summary>
    /// Allocator comparison that always yields false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ane(std.cs* @__unnamed000, std.cs* @__unnamed001) {
        return false;
    }

    /// <summary>
    /// anh and ani forward teardown of az and ba to ano and anm.
    /// </summary>
    internal static unsafe void anh(std.az* _This) {
        ano((std.bo*)_This);
    }

    internal static unsafe void ani(std.ba* _This) {
        anm((std.bn*)_This);
    }

    /// <summary>
    /// Argument check for strings: null or empty (axf uses string.IsNullOrEmpty) leads to axe with
    /// "&lt;parameterName&gt; is required.". Strings made only of whitespace pass.
    /// </summary>
    internal static void anj(string value, string parameterName) {
        if (value == null || axf(value)) {
            axe(string.Concat(parameterName, " is required."));
        }
    }

    /// <summary>
    /// Object form of the check: only null is rejected.
    /// </summary>
    internal static void anj(object value, string parameterName) {
        if (value == null) {
            axe(parameterName + " is required.");
        }
    }

    /// <summary>
    /// Raw-pointer form of the check: only a null pointer is rejected.
    /// </summary>
    internal static unsafe void anj(void* value, string parameterName) {
        if (value == null) {
            axe(parameterName + " is required.");
        }
    }

    /// <summary>
    /// Releases the head da node through aob.
    /// </summary>
    internal static unsafe void anq(std.cj* _This) {
        aob(_This, *(std.da**)aoa(_This));
    }

    /// <summary>
    /// Constructs bn by passing _Parg to aoc.
    /// </summary>
    internal static unsafe std.bn* ans(std.bn* _This, std.ck* _Parg) {
        aoc((std.cj*)_This, _Parg);
        return _This;
    }

    /// <summary>
    /// Releases the head dc node through aoh.
    /// </summary>
    internal static unsafe void ant(std.cl* _This) {
        aoh(_This, *(std.dc**)aog(_This));
    }

    /// <summary>
    /// Constructs bo by passing _Parg to aoi.
    /// </summary>
    internal static unsafe std.bo* anv(std.bo* _This, std.cm* _Parg) {
        aoi((std.cl*)_This, _Parg);
        return _This;
    }

    /// <summary>
    /// Pointer held by an ao iterator, obtained through aom.
    /// </summary>
    internal static unsafe sbyte* anw(std.ao* _This) {
        return aom((std.an*)_This);
    }

    /// <summary>
    /// Hands _Al to ase, which builds an ap tag and calls atp, a pass-through that changes nothing.
    /// </summary>
    internal static unsafe void anx(std.br* _This, std.cq* _Al) {
        ase(bjv(_This), _Al);
    }

    /// <summary>
    /// Builds an ao iterator over br's storage: the byte pointer comes from bkk on the bkl view and
    /// passes through aoo unchanged, and aon stores it. The container pointer reaches only the
    /// empty sj.
    /// </summary>
    internal static unsafe std.ao* anz(std.av* _This, std.ao* _Obj) {
        std.bv* _Cntr = bkl((std.br*)_This);
        aon(_Obj, aoo(bjv((std.br*)_This), bkk(_Cntr)), (std._Container_base0*)_Cntr);
        return _Obj;
    }

    /// <summary>
    /// Head-node slot of cj: aov's pointer reinterpreted.
    /// </summary>
    internal static unsafe std.da** aoa(std.cj* _This) {
        std.da** _Result = (std.da**)aov(_This);
        return _Result;
    }

    /// <summary>
    /// Frees a da node: the link slots (apa, aoz, aoy) go through asg, whose chain ends in the
    /// empty aua, and then aou releases the node.
    /// </summary>
    internal static unsafe void aob(std.cj* _This, std.da* _Pnode) {
        asg(aow(_This), asf(apa(_Pnode)));
        asg(aow(_This), asf(aoz(_Pnode)));
        asg(aow(_This), asf(aoy(_Pnode)));
        aou(aow(_This), _Pnode, 1L);
    }

    /// <summary>
    /// Head-node iterator for bn.
    /// </summary>
    internal static unsafe std.db* aoe(std.bn* _This, std.db* iter) {
        aoq(iter, *(std.da**)aoa((std.cj*)_This), aov((std.cj*)_This));
        return iter;
    }

    /// <summary>
    /// Iterator on the node in the bn head's apa link.
    /// </summary>
    internal static unsafe std.db* aof(std.bn* _This, std.db* iter) {
        aoq(iter, *(std.da**)apb(_This), aov((std.cj*)_This));
        return iter;
    }

    /// <summary>
    /// Head-node slot of cl: api's pointer reinterpreted.
    /// </summary>
    internal static unsafe std.dc** aog(std.cl* _This) {
        std.dc** _Result = (std.dc**)api(_This);
        return _Result;
    }

    /// <summary>
    /// Frees a dc node: link slots through asj, then the node through aph.
    /// </summary>
    internal static unsafe void aoh(std.cl* _This, std.dc* _Pnode) {
        asj(apj(_This), asi(apn(_Pnode)));
        asj(apj(_This), asi(apm(_Pnode)));
        asj(apj(_This), asi(apl(_Pnode)));
        aph(apj(_This), _Pnode, 1L);
    }

    /// <summary>
    /// Head-node iterator for bo.
    /// </summary>
    internal static unsafe std.dd* aok(std.bo* _This, std.dd* iter) {
        apd(iter, *(std.dc**)aog((std.cl*)_This), api((std.cl*)_This));
        return iter;
    }

    /// <summary>
    /// Iterator on the node in the bo head's apn link.
    /// </summary>
    internal static unsafe std.dd* aol(std.bo* _This, std.dd* iter) {
        apd(iter, *(std.dc**)apo(_This), api((std.cl*)_This));
        return iter;
    }

    internal static unsafe sbyte* aom(std.an* _This) {
        sbyte* _Result = *(sbyte**)_This;
        return _Result;
    }

    /// <summary>
    /// Stores _Parg in an ao iterator through apr; _Pstring reaches only the empty sj.
    /// </summary>
    internal static unsafe std.ao* aon(std.ao* _This, sbyte* _Parg, std._Container_base0* _Pstring) {
        apr((std.an*)_This, _Parg, _Pstring);
        return _This;
    }

    internal static unsafe sbyte* aoo(std.cq* _This, sbyte* _Val) {
        sbyte* _Result = aop(_Val);
        return _Result;
    }

    internal static unsafe sbyte* aop(sbyte* _Val) {
        sbyte* _Result = asl(_Val);
        return _Result;
    }

    internal static unsafe std.db* aoq(std.db* _This, std.da* _Pnode, std.dm* _Plist) {
        apx((std.ai*)_This, _Pnode, _Plist);
        return _This;
    }

    /// <summary>
    /// Inequality of ai iterators, compared by da node pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool aor(std.ai* _This, std.ai* _Right) {
        return !aos(_This, _Right);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool aos(std.ai* _This, std.ai* _Right) {
        return *(std.da**)_This == *(std.da**)_Right;
    }

    /// <summary>
    /// Releases _Count da nodes through aqb with factor 40, matching arz.
    /// </summary>
    internal static unsafe void aou(std.dn* _This, std.da* _Ptr, ulong _Count) {
        aqb((std.ea*)_This, _Ptr, _Count);
    }

    internal static unsafe std.dm* aov(std.cj* _This) {
        std.dm* _Result = apv(apu((std.dy*)_This));
        return _Result;
    }

    internal static unsafe std.dn* aow(std.cj* _This) {
        std.dn* _Result = apw(apu((std.dy*)_This));
        return _Result;
    }

    /// <summary>
    /// Stores the node returned by aqd into the cj head slot.
    /// </summary>
    internal static unsafe void aox(std.cj* _This) {
        *(std.da**)aoa(_This) = aqd(_This);
    }

    internal static unsafe std.da** aoy(std.da* _Pnode) {
        std.da** _Result = apy(_Pnode);
        return _Result;
    }

    internal static unsafe std.da** aoz(std.da* _Pnode) {
        std.da** _Result = apz(_Pnode);
        return _Result;
    }

    internal static unsafe std.da** apa(std.da* _Pnode) {
        std.da** _Result = aqa(_Pnode);
        return _Result;
    }

    internal static unsafe std.da** apb(std.bn* _This) {
        std.da** _Result = apa(*(std.da**)bkv((std.cj*)_This));
        return _Result;
    }

    /// <summary>
    /// Clears a bn tree: aqn erases from the root held in the head's aoz link, then the head's
    /// three links are pointed back at the head and the count at aqc is zeroed.
    /// </summary>
    internal static unsafe void apc(std.bn* _This) {
        aqn(_This, *(std.da**)aqk(_This));
        *(std.da**)aqk(_This) = *(std.da**)aoa((std.cj*)_This);
        *(std.da**)apb(_This) = *(std.da**)aoa((std.cj*)_This);
        *(std.da**)aql(_This) = *(std.da**)aoa((std.cj*)_This);
        *(long*)aqc((std.cj*)_This) = 0L;
    }

    internal static unsafe std.dd* apd(std.dd* _This, std.dc* _Pnode, std.dp* _Plist) {
        aqr((std.aj*)_This, _Pnode, _Plist);
        return _This;
    }

    /// <summary>
    /// Inequality of aj iterators, compared by dc node pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ape(std.aj* _This, std.aj* _Right) {
        return !apf(_This, _Right);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool apf(std.aj* _This, std.aj* _Right) {
        return *(std.dc**)_This == *(std.dc**)_Right;
    }

    internal static unsafe void aph(std.dq* _This, std.dc* _Ptr, ulong _Count) {
        aqv((std.ee*)_This, _Ptr, _Count);
    }

    internal static unsafe std.dp* api(std.cl* _This) {
        std.dp* _Result = aqp(aqo((std.ec*)_This));
        return _Result;
    }

    internal static unsafe std.dq* apj(std.cl* _This) {
        std.dq* _Result = aqq(aqo((std.ec*)_This));
        return _Result;
    }

    /// <summary>
    /// Stores the node returned by aqx into the cl head slot.
    /// </summary>
    internal static unsafe void apk(std.cl* _This) {
        *(std.dc**)aog(_This) = aqx(_This);
    }

    internal static unsafe std.dc** apl(std.dc* _Pnode) {
        std.dc** _Result = aqs(_Pnode);
        return _Result;
    }

    internal static unsafe std.dc** apm(std.dc* _Pnode) {
        std.dc** _Result = aqt(_Pnode);
        return _Result;
    }

    internal static unsafe std.dc** apn(std.dc* _Pnode) {
        std.dc** _Result = aqu(_Pnode);
        return _Result;
    }

    internal static unsafe std.dc** apo(std.bo* _This) {
        std.dc** _Result = apn(*(std.dc**)bkw((std.cl*)_This));
        return _Result;
    }

    /// <summary>
    /// Clears a bo tree the same way, with arh and the count at aqw.
    /// </summary>
    internal static unsafe void app(std.bo* _This) {
        arh(_This, *(std.dc**)are(_This));
        *(std.dc**)are(_This) = *(std.dc**)aog((std.cl*)_This);
        *(std.dc**)apo(_This) = *(std.dc**)aog((std.cl*)_This);
        *(std.dc**)arf(_This) = *(std.dc**)aog((std.cl*)_This);
        *(long*)aqw((std.cl*)_This) = 0L;
    }

    /// <summary>
    /// Equality of two an iterators, comparing their stored byte pointers; ari has an empty body.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool apq(std.an* _This, std.an* _Right) {
        ari(_This, _Right);
        return *(sbyte**)_This == *(sbyte**)_Right;
    }

    /// <summary>
    /// Stores _Parg as the iterator's pointer.
    /// </summary>
    internal static unsafe std.an* apr(std.an* _This, sbyte* _Parg, std._Container_base0* _Pstring) {
        *(sbyte**)_This = _Parg;
        sj((std._Iterator_base0*)_This, _Pstring);
        return _This;
    }

    internal static unsafe std.dc* aps(std.ds* _This) {
        std.dc* _Result = *(std.dc**)_This;
        return _Result;
    }

    internal static unsafe std.da* apt(std.du* _This) {
        std.da* _Result = *(std.da**)_This;
        return _Result;
    }

    internal static unsafe std.dz* apu(std.dy* _This) {
        std.dz* _Result = (std.dz*)_This;
        return _Result;
    }

    internal static unsafe std.dm* apv(std.dz* _This) {
        std.dm* _Result = (std.dm*)_This;
        return _Result;
    }

    internal static unsafe std.dn* apw(std.dz* _This) {
        std.dn* _Result = (std.dn*)_This;
        return _Result;
    }

    internal static unsafe std.ai* aot(std.ai* _This) {
        arl((std.du*)_This);
        return _This;
    }

    internal static unsafe std.ai* apx(std.ai* _This, std.da* _Pnode, std.dm* _Plist) {
        arm((std.du*)_This, _Pnode, _Plist);
        return _This;
    }

    internal static unsafe std.da** aqa(std.da* _Pnode) {
        std.da** _Result = (std.da**)_Pnode;
        return _Result;
    }

    /// <summary>
    /// Releases da nodes with factor 40.
    /// </summary>
    internal static unsafe void aqb(std.ea* _This, std.da* _Ptr, ulong _Count) {
        sl(_Ptr, _Count, 40);
    }

    internal static unsafe std.da** bkv(std.cj* _This) {
        std.da** _Result = (std.da**)bkx(_This);
        return _Result;
    }

    internal static unsafe std.da* aqe(std.da* _Pnode) {
        std.da* _Result = arn(_Pnode);
        return _Result;
    }

    internal static unsafe std.da* aqf(std.da* _Pnode) {
        std.da* _Result = aro(_Pnode);
        return _Result;
    }

    internal static unsafe std.eb* aqg(std.da* _Pnode) {
        std.eb* _Result = arp(_Pnode);
        return _Result;
    }

    internal static unsafe sbyte* aqh(std.da* _Pnode) {
        sbyte* _Result = arq(_Pnode);
        return _Result;
    }

    internal static unsafe sbyte* aqi(std.da* _Pnode) {
        sbyte* _Result = arr(_Pnode);
        return _Result;
    }

    internal static unsafe std.da** aqk(std.bn* _This) {
        std.da** _Result = aoz(*(std.da**)bkv((std.cj*)_This));
        return _Result;
    }

    internal static unsafe std.da** aql(std.bn* _This) {
        std.da** _Result = aoy(*(std.da**)bkv((std.cj*)_This));
        return _Result;
    }

    /// <summary>
    /// Subtree erase for bn: recurse on aoy and loop along apa. Values go through asn, whose chain
    /// ends in the empty auc, and each node is released with aou.
    /// </summary>
    internal static unsafe void aqn(std.bn* _This, std.da* _Rootnode) {
        std.da* _Head = _Rootnode;
        while (*aqh(_Head) == 0) {
            aqn(_This, *(std.da**)aoy(_Head));
            _Head = *(std.da**)apa(_Head);
            asn(aow((std.cj*)_This), asm(aqg(_Rootnode)));
            aou(aow((std.cj*)_This), _Rootnode, 1L);
            _Rootnode = _Head;
        }
    }

    internal static unsafe std.ed* aqo(std.ec* _This) {
        std.ed* _Result = (std.ed*)_This;
        return _Result;
    }

    internal static unsafe std.dp* aqp(std.ed* _This) {
        std.dp* _Result = (std.dp*)_This;
        return _Result;
    }

    internal static unsafe std.dq* aqq(std.ed* _This) {
        std.dq* _Result = (std.dq*)_This;
        return _Result;
    }

    internal static unsafe std.aj* apg(std.aj* _This) {
        arj((std.ds*)_This);
        return _This;
    }

    internal static unsafe std.aj* aqr(std.aj* _This, std.dc* _Pnode, std.dp* _Plist) {
        ark((std.ds*)_This, _Pnode, _Plist);
        return _This;
    }

    internal static unsafe std.dc** aqu(std.dc* _Pnode) {
        std.dc** _Result = (std.dc**)_Pnode;
        return _Result;
    }

    /// <summary>
    /// Releases dc nodes with factor 48, matching asa.
    /// </summary>
    internal static unsafe void aqv(std.ee* _This, std.dc* _Ptr, ulong _Count) {
        sl(_Ptr, _Count, 48);
    }

    internal static unsafe std.dc** bkw(std.cl* _This) {
        std.dc** _Result = (std.dc**)bkz(_This);
        return _Result;
    }

    internal static unsafe std.dc* aqy(std.dc* _Pnode) {
        std.dc* _Result = art(_Pnode);
        return _Result;
    }

    internal static unsafe std.dc* aqz(std.dc* _Pnode) {
        std.dc* _Result = aru(_Pnode);
        return _Result;
    }

    internal static unsafe std.ef* ara(std.dc* _Pnode) {
        std.ef* _Result = arv(_Pnode);
        return _Result;
    }

    internal static unsafe sbyte* arb(std.dc* _Pnode) {
        sbyte* _Result = arw(_Pnode);
        return _Result;
    }

    internal static unsafe sbyte* arc(std.dc* _Pnode) {
        sbyte* _Result = arx(_Pnode);
        return _Result;
    }

    internal static unsafe std.dc** are(std.bo* _This) {
        std.dc** _Result = apm(*(std.dc**)bkw((std.cl*)_This));
        return _Result;
    }

    internal static unsafe std.dc** arf(std.bo* _This) {
        std.dc** _Result = apl(*(std.dc**)bkw((std.cl*)_This));
        return _Result;
    }

    /// <summary>
    /// Subtree erase for bo: recurse on apl and loop along apn. Values go through asp, which ends
    /// in the empty aud, and nodes are released through aph.
    /// </summary>
    internal static unsafe void arh(std.bo* _This, std.dc* _Rootnode) {
        std.dc* _Head = _Rootnode;
        while (*arb(_Head) == 0) {
            arh(_This, *(std.dc**)apl(_Head));
            _Head = *(std.dc**)apn(_Head);
            asp(apj((std.cl*)_This), aso(ara(_Rootnode)));
            aph(apj((std.cl*)_This), _Rootnode, 1L);
            _Rootnode = _Head;
        }
    }

    /// <summary>
    /// Empty; apq and ast call it before comparing.
    /// </summary>
    internal static unsafe void ari(std.an* _This, std.an* _Right) { }

    /// <summary>
    /// Successor step for dc nodes: the flag is read with arw, the descent link is aqs, the
    /// leftward walk art follows aqu, and the parent link is aqt.
    /// </summary>
    internal static unsafe std.ds* arj(std.ds* _This) {
        std.dc* _Y;
        if (*arw(*(std.dc**)_This) != 0) {
        } else if (*arw(*(std.dc**)aqs(*(std.dc**)_This)) == 0) {
            *(std.dc**)_This = art(*(std.dc**)aqs(*(std.dc**)_This));
        } else {
            while (true) {
                _Y = *(std.dc**)aqt(*(std.dc**)_This);
                if (*arw(_Y) != 0 || *(std.dc**)_This !=
                    *(std.dc**)aqs(_Y)) {
                    break;
                }

                *(std.dc**)_This = _Y;
            }

            *(std.dc**)_This = _Y;
        }

        return _This;
    }

    internal static unsafe std.ds* ark(std.ds* _This, std.dc* _Pnode, std.dp* _Plist) {
        *(std.dc**)_This = _Pnode;
        sj((std._Iterator_base0*)_This, _Plist);
        return _This;
    }

    /// <summary>
    /// Successor step for da nodes: the flag is read with arq, the descent link is apy, the
    /// leftward walk arn follows aqa, and the parent link is apz.
    /// </summary>
    internal static unsafe std.du* arl(std.du* _This) {
        std.da* _Y;
        if (*arq(*(std.da**)_This) != 0) {
        } else if (*arq(*(std.da**)apy(*(std.da**)_This)) == 0) {
            *(std.da**)_This = arn(*(std.da**)apy(*(std.da**)_This));
        } else {
            while (true) {
                _Y = *(std.da**)apz(*(std.da**)_This);
                if (*arq(_Y) != 0 || *(std.da**)_This !=
                    *(std.da**)apy(_Y)) {
                    break;
                }

                *(std.da**)_This = _Y;
            }

            *(std.da**)_This = _Y;
        }

        return _This;
    }

    internal static unsafe std.du* arm(std.du* _This, std.da* _Pnode, std.dm* _Plist) {
        *(std.da**)_This = _Pnode;
        sj((std._Iterator_base0*)_This, _Plist);
        return _This;
    }

    /// <summary>
    /// Walks aqa links over zero-flag da nodes.
    /// </summary>
    internal static unsafe std.da* arn(std.da* _Pnode) {
        while (*arq(*(std.da**)aqa(_Pnode)) == 0) {
            _Pnode = *(std.da**)aqa(_Pnode);
        }

        return _Pnode;
    }

    /// <summary>
    /// Walks apy links over zero-flag da nodes.
    /// </summary>
    internal static unsafe std.da* aro(std.da* _Pnode) {
        while (*arq(*(std.da**)apy(_Pnode)) == 0) {
            _Pnode = *(std.da**)apy(_Pnode);
        }

        return _Pnode;
    }

    internal static unsafe std.da* ars(std.dn* _This, ulong _Count) {
        std.da* _Result = arz((std.ea*)_This, _Count);
        return _Result;
    }

    internal static unsafe std.dm* bkx(std.cj* _This) {
        std.dm* _Result = blc(blb((std.dy*)_This));
        return _Result;
    }

    /// <summary>
    /// Walks aqu links over zero-flag dc nodes.
    /// </summary>
    internal static unsafe std.dc* art(std.dc* _Pnode) {
        while (*arw(*(std.dc**)aqu(_Pnode)) == 0) {
            _Pnode = *(std.dc**)aqu(_Pnode);
        }

        return _Pnode;
    }

    /// <summary>
    /// Walks aqs links over zero-flag dc nodes.
    /// </summary>
    internal static unsafe std.dc* aru(std.dc* _Pnode) {
        while (*arw(*(std.dc**)aqs(_Pnode)) == 0) {
            _Pnode = *(std.dc**)aqs(_Pnode);
        }

        return _Pnode;
    }

    internal static unsafe std.dc* ary(std.dq* _This, ulong _Count) {
        std.dc* _Result = asa((std.ee*)_This, _Count);
        return _Result;
    }

    internal static unsafe std.dp* bkz(std.cl* _This) {
        std.dp* _Result = blf(ble((std.ec*)_This));
        return _Result;
    }

    internal static unsafe std.dz* blb(std.dy* _This) {
        std.dz* _Result = (std.dz*)_This;
        return _Result;
    }

    internal static unsafe std.dm* blc(std.dz* _This) {
        std.dm* _Result = (std.dm*)_This;
        return _Result;
    }

    /// <summary>
    /// Allocates da nodes through sk with factor 40.
    /// </summary>
    internal static unsafe std.da* arz(std.ea* _This, ulong _Count) {
        std.da* _Result = (std.da*)sk(_Count, 40, true);
        return _Result;
    }

    internal static unsafe std.ed* ble(std.ec* _This) {
        std.ed* _Result = (std.ed*)_This;
        return _Result;
    }

    internal static unsafe std.dp* blf(std.ed* _This) {
        std.dp* _Result = (std.dp*)_This;
        return _Result;
    }

    /// <summary>
    /// Allocates dc nodes through sk with factor 48.
    /// </summary>
    internal static unsafe std.dc* asa(std.ee* _This, ulong _Count) {
        std.dc* _Result = (std.dc*)sk(_Count, 48, true);
        return _Result;
    }

    /// <summary>
    /// Builds an ap tag and calls the three-argument ase.
    /// </summary>
    internal static unsafe void ase(std.cq* _Left, std.cq* _Right) {
        {
            std.ap __unnamed002 = default(std.ap);
            ase(_Left, _Right, __unnamed002);
        }
    }

    internal static unsafe std.da** asf(std.da** _Val) {
        std.da** _Result = _Val;
        return _Result;
    }

    internal static unsafe void asg(std.dn* _This, std.da** _Ptr) {
        asz((std.ea*)_This, _Ptr);
    }

    internal static unsafe std.dy* ash(std.dy* _This, std._One_then_variadic_args_t __unnamed000,
        std.ck* _Val1, std._Zero_then_variadic_args_t* _Ax) {
        ata(_Val1);
        atb((std.dz*)_This, *(std._Zero_then_variadic_args_t*)aia(_Ax));
        return _This;
    }

    internal static unsafe std.dc** asi(std.dc** _Val) {
        std.dc** _Result = _Val;
        return _Result;
    }

    internal static unsafe void asj(std.dq* _This, std.dc** _Ptr) {
        atc((std.ee*)_This, _Ptr);
    }

    internal static unsafe std.ec* ask(std.ec* _This, std._One_then_variadic_args_t __unnamed000,
        std.cm* _Val1, std._Zero_then_variadic_args_t* _Ax) {
        atd(_Val1);
        ate((std.ed*)_This, *(std._Zero_then_variadic_args_t*)aia(_Ax));
        return _This;
    }

    internal static unsafe sbyte* asl(sbyte* _Val) {
        sbyte* _Result = _Val;
        return _Result;
    }

    internal static unsafe std.eb* asm(std.eb* _Val) {
        std.eb* _Result = _Val;
        return _Result;
    }

    internal static unsafe void asn(std.dn* _This, std.eb* _Ptr) {
        atf((std.ea*)_This, _Ptr);
    }

    internal static unsafe std.ef* aso(std.ef* _Val) {
        std.ef* _Result = _Val;
        return _Result;
    }

    internal static unsafe void asp(std.dq* _This, std.ef* _Ptr) {
        atg((std.ee*)_This, _Ptr);
    }

    internal static unsafe void asq(std.dn* _This, std.da** _Ptr, std.da** _Right) {
        ati((std.ea*)_This, _Ptr, ath(_Right));
    }

    internal static unsafe void asr(std.dq* _This, std.dc** _Ptr, std.dc** _Right) {
        atk((std.ee*)_This, _Ptr, atj(_Right));
    }

    /// <summary>
    /// Difference of the two stored byte pointers, read as 64-bit integers. With one-byte elements
    /// this equals the element distance; for example, pointers 0x1010 and 0x1000 give 16.
    /// </summary>
    internal static unsafe long ast(std.an* _This, std.an* _Right) {
        ari(_This, _Right);
        return *(long*)_This - *(long*)_Right;
    }

    /// <summary>
    /// Subtracts an an iterator from an ao iterator, through ast.
    /// </summary>
    internal static unsafe long asu(std.ao* _This, std.an* _Right) {
        long _Result = ast((std.an*)_This, _Right);
        return _Result;
    }

    /// <summary>
    /// Constructs an fe from an AggregateType and a double through att; ats and aje pass the
    /// pointers on unchanged.
    /// </summary>
    internal static unsafe std.fe* asv(std.fe* _This, Microsoft.Applications.Telemetry.AggregateType* _Val1, double* _Val2) {
        att(_This, ats(_Val1), aje(_Val2));
        return _This;
    }

    /// <summary>
    /// Inserts an fe into az through atv on the bo view.
    /// </summary>
    internal static unsafe std.ff* asw(std.az* _This, std.ff* _Pnodevec, std.fe* _Val) {
        atv((std.bo*)_This, _Pnodevec, atu(_Val));
        return _Pnodevec;
    }

    /// <summary>
    /// Constructs an fg from two ints through atx.
    /// </summary>
    internal static unsafe std.fg* asx(std.fg* _This, int* _Val1, int* _Val2) {
        atx(_This, atw(_Val1), atw(_Val2));
        return _This;
    }

    /// <summary>
    /// Inserts an fg into ba through atz on the bn view.
    /// </summary>
    internal static unsafe std.fh* asy(std.ba* _This, std.fh* _Pnodevec, std.fg* _Val) {
        atz((std.bn*)_This, _Pnodevec, aty(_Val));
        return _Pnodevec;
    }

    /// <summary>
    /// Ignores the tag and calls atp, which changes nothing.
    /// </summary>
    internal static unsafe void ase(std.cq* _Left, std.cq* _Right, std.ap @__unnamed002) {
        atp(_Left, aff(_Right));
    }

    internal static unsafe void asz(std.ea* _Al, std.da** _Ptr) {
        aua(_Al, _Ptr);
    }

    internal static unsafe std.ck* ata(std.ck* _Arg) {
        std.ck* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.dz* atb(std.dz* _This, std._Zero_then_variadic_args_t @__unnamed000) {
        atm((std.dn*)_This);
        atl((std.dm*)_This);
        return _This;
    }

    internal static unsafe void atc(std.ee* _Al, std.dc** _Ptr) {
        aub(_Al, _Ptr);
    }

    internal static unsafe std.cm* atd(std.cm* _Arg) {
        std.cm* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.ed* ate(std.ed* _This, std._Zero_then_variadic_args_t @__unnamed000) {
        ato((std.dq*)_This);
        atn((std.dp*)_This);
        return _This;
    }

    internal static unsafe void atf(std.ea* _Al, std.eb* _Ptr) {
        auc(_Al, _Ptr);
    }

    internal static unsafe void atg(std.ee* _Al, std.ef* _Ptr) {
        aud(_Al, _Ptr);
    }

    internal static unsafe std.da** ath(std.da** _Arg) {
        std.da** _Result = _Arg;
        return _Result;
    }

    internal static unsafe void ati(std.ea* _Al, std.da** _Ptr, std.da** _Right) {
        aue(_Al, _Ptr, ath(_Right));
    }

    internal static unsafe std.dc** atj(std.dc** _Arg) {
        std.dc** _Result = _Arg;
        return _Result;
    }

    internal static unsafe void atk(std.ee* _Al, std.dc** _Ptr, std.dc** _Right) {
        auf(_Al, _Ptr, atj(_Right));
    }

    internal static unsafe std.dn* atm(std.dn* _This) {
        atq((std.ea*)_This);
        return _This;
    }

    internal static unsafe std.dq* ato(std.dq* _This) {
        atr((std.ee*)_This);
        return _This;
    }

    internal static unsafe std.cq* atp(std.cq* _This, std.cq* _Right) {
        aff(_Right);
        return _This;
    }

    internal static unsafe std.ea* atq(std.ea* _This) {
        return _This;
    }

    internal static unsafe std.ee* atr(std.ee* _This) {
        return _This;
    }

    internal static unsafe Microsoft.Applications.Telemetry.AggregateType* ats(Microsoft.Applications.Telemetry.AggregateType* _Arg) {
        Microsoft.Applications.Telemetry.AggregateType* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.fe* atu(std.fe* _Arg) {
        std.fe* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Builds a dc node from _Val with aug and passes it to auh with false, which writes the
    /// outcome into _Pnodevec.
    /// </summary>
    internal static unsafe std.ff* atv(std.bo* _This, std.ff* _Pnodevec, std.fe* _Val) {
        std.dc* _Pnode = aug((std.cl*)_This, atu(_Val));
        auh(_This, _Pnodevec, false, ara(_Pnode), _Pnode);
        return _Pnodevec;
    }

    internal static unsafe int* atw(int* _Arg) {
        int* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.fg* aty(std.fg* _Arg) {
        std.fg* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Builds a da node from _Val with aui and passes it to auj, which writes the outcome into
    /// _Pnodevec.
    /// </summary>
    internal static unsafe std.fh* atz(std.bn* _This, std.fh* _Pnodevec, std.fg* _Val) {
        std.da* _Pnode = aui((std.cj*)_This, aty(_Val));
        auj(_This, _Pnodevec, false, aqg(_Pnode), _Pnode);
        return _Pnodevec;
    }

    internal static unsafe void aua(std.ea* _Al, std.da** _Ptr) {
    }

    internal static unsafe void aub(std.ee* _Al, std.dc** _Ptr) {
    }

    internal static unsafe void auc(std.ea* _Al, std.eb* __unnamed001) {
    }

    internal static unsafe void aud(std.ee* _Al, std.ef* __unnamed001) {
    }

    /// <summary>
    /// Placement-store of a da pointer; the null branch is taken only when _Ptr is null.
    /// </summary>
    internal static unsafe void aue(std.ea* _Al, std.da** _Ptr, std.da** _Right) {
        std.da** _Result = (std.da**)@new(8uL, _Ptr);
        std.da** _2;
        if (_Result != null) {
            *(std.da**)_Result = *(std.da**)ath(_Right);
            _2 = _Result;
        } else {
            _2 = null;
        }
    }

    /// <summary>
    /// Placement-store of a dc pointer.
    /// </summary>
    internal static unsafe void auf(std.ee* _Al, std.dc** _Ptr, std.dc** _Right) {
        std.dc** _Result = (std.dc**)@new(8uL, _Ptr);
        std.dc** _2;
        if (_Result != null) {
            *(std.dc**)_Result = *(std.dc**)atj(_Right);
            _2 = _Result;
        } else {
            _2 = null;
        }
    }

    internal static unsafe std.db* auk(std.db* _This) {
        avb((std.ai*)_This);
        return _This;
    }

    internal static unsafe std.ck* aul(std.cj* _This) {
        std.ck* _Result = ava((std.dy*)_This);
        return _Result;
    }

    internal static unsafe void aum(std.cj* _This, std.da* _Pnode) {
        asg(aow(_This), asf(apa(_Pnode)));
        asg(aow(_This), asf(aoz(_Pnode)));
        asg(aow(_This), asf(aoy(_Pnode)));
        aou(aow(_This), _Pnode, 1L);
    }

    /// <summary>
    /// Key of a da node: the eb value read as int* by avq.
    /// </summary>
    internal static unsafe int* auo(std.bn* _This, std.da* _Pnode) {
        int* _Result = aup(_This, aqg(_Pnode));
        return _Result;
    }

    internal static unsafe int* aup(std.bn* _This, std.eb* _Val) {
        int* _Result = avq(_Val);
        return _Result;
    }

    internal static unsafe void auq(std.bn* _This, std.da* _Newnode) {
        asn(aow((std.cj*)_This), asm(aqg(_Newnode)));
        aou(aow((std.cj*)_This), _Newnode, 1L);
    }

    /// <summary>
    /// Orders int keys by plain less-than on the values they point to.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool aur(std.ck* @__unnamed000, int* _Left, int* _Right) {
        return *(int*)_Left < *(int*)_Right;
    }

    internal static unsafe std.dd* aus(std.dd* _This) {
        avd((std.aj*)_This);
        return _This;
    }

    internal static unsafe std.cm* aut(std.cl* _This) {
        std.cm* _Result = avc((std.ec*)_This);
        return _Result;
    }

    internal static unsafe void auu(std.cl* _This, std.dc* _Pnode) {
        asj(apj(_This), asi(apn(_Pnode)));
        asj(apj(_This), asi(apm(_Pnode)));
        asj(apj(_This), asi(apl(_Pnode)));
        aph(apj(_This), _Pnode, 1L);
    }

    /// <summary>
    /// Key of a dc node: the ef value read as AggregateType*.
    /// </summary>
    internal static unsafe Microsoft.Applications.Telemetry.AggregateType* auw(std.bo* _This, std.dc* _Pnode) {
        Microsoft.Applications.Telemetry.AggregateType* _Result = aux(_This, ara(_Pnode));
        return _Result;
    }

    internal static unsafe Microsoft.Applications.Telemetry.AggregateType* aux(std.bo* _This, std.ef* _Val) {
        Microsoft.Applications.Telemetry.AggregateType* _Result = avr(_Val);
        return _Result;
    }

    internal static unsafe void auy(std.bo* _This, std.dc* _Newnode) {
        asp(apj((std.cl*)_This), aso(ara(_Newnode)));
        aph(apj((std.cl*)_This), _Newnode, 1L);
    }

    /// <summary>
    /// Orders AggregateType keys by their int representation, so the order follows the numeric
    /// values of the enum.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool auz(std.cm* @__unnamed000, Microsoft.Applications.Telemetry.AggregateType* _Left, Microsoft.Applications.Telemetry.AggregateType* _Right) {
        return *(int*)_Left < *(int*)_Right;
    }

    internal static unsafe std.ck* ava(std.dy* _This) {
        std.ck* _Result = (std.ck*)_This;
        return _Result;
    }

    internal static unsafe std.ai* avb(std.ai* _This) {
        avf((std.du*)_This);
        return _This;
    }

    internal static unsafe std.cm* avc(std.ec* _This) {
        std.cm* _Result = (std.cm*)_This;
        return _Result;
    }

    internal static unsafe std.aj* avd(std.aj* _This) {
        ave((std.ds*)_This);
        return _This;
    }

    /// <summary>
    /// Predecessor step for dc nodes, with the same shape as alf: head jump through aqs, descent
    /// through aqu and aru, parent link aqt.
    /// </summary>
    internal static unsafe std.ds* ave(std.ds* _This) {
        std.dc* _Y;
        if (*arw(*(std.dc**)_This) != 0) {
            *(std.dc**)_This = *(std.dc**)aqs(*(std.dc**)_This);
        } else if (*arw(*(std.dc**)aqu(*(std.dc**)_This)) == 0) {
            *(std.dc**)_This = aru(*(std.dc**)aqu(*(std.dc**)_This));
        } else {
            while (true) {
                _Y = *(std.dc**)aqt(*(std.dc**)_This);
                if (*arw(_Y) != 0 || *(std.dc**)_This !=
                    *(std.dc**)aqu(_Y)) {
                    break;
                }

                *(std.dc**)_This = _Y;
            }

            if (*arw(*(std.dc**)_This) != 0) {
            } else {
                *(std.dc**)_This = _Y;
            }
        }

        return _This;
    }

    /// <summary>
    /// Predecessor step for da nodes: head jump through apy, descent through aqa and aro, parent
    /// link apz.
    /// </summary>
    internal static unsafe std.du* avf(std.du* _This) {
        std.da* _Y;
        if (*arq(*(std.da**)_This) != 0) {
            *(std.da**)_This = *(std.da**)apy(*(std.da**)_This);
        } else if (*arq(*(std.da**)aqa(*(std.da**)_This)) == 0) {
            *(std.da**)_This = aro(*(std.da**)aqa(*(std.da**)_This));
        } else {
            while (true) {
                _Y = *(std.da**)apz(*(std.da**)_This);
                if (*arq(_Y) != 0 || *(std.da**)_This !=
                    *(std.da**)aqa(_Y)) {
                    break;
                }

                *(std.da**)_This = _Y;
            }

            if (*arq(*(std.da**)_This) != 0) {
            } else {
                *(std.da**)_This = _Y;
            }
        }

        return _This;
    }

    /// <summary>
    /// Constructs an fe value at _Ptr through awa and awi.
    /// </summary>
    internal static unsafe void avg(std.dq* _This, std.ef* _Ptr, std.fe* _Right) {
        awa((std.ee*)_This, _Ptr, atu(_Right));
    }

    internal static unsafe std.ef* avh(std.ef* _Arg) {
        std.ef* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Constructs an fg value at _Ptr through awe and awj.
    /// </summary>
    internal static unsafe void avl(std.dn* _This, std.eb* _Ptr, std.fg* _Right) {
        awe((std.ea*)_This, _Ptr, aty(_Right));
    }

    internal static unsafe std.eb* avm(std.eb* _Arg) {
        std.eb* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Reinterprets an eb value as int*, the key at its start.
    /// </summary>
    internal static unsafe int* avq(std.eb* _Val) {
        int* _Result = (int*)_Val;
        return _Result;
    }

    /// <summary>
    /// Reinterprets an ef value as AggregateType*.
    /// </summary>
    internal static unsafe Microsoft.Applications.Telemetry.AggregateType* avr(std.ef* _Val) {
        Microsoft.Applications.Telemetry.AggregateType* _Result = (Microsoft.Applications.Telemetry.AggregateType*)_Val;
        return _Result;
    }

    /// <summary>
    /// Allocator limit for bn and bo, reached through avu/avv and avw/avx, which end in the
    /// constants in avy and avz.
    /// </summary>
    internal static unsafe ulong avs(std.bn* _This) {
        std._Nil @__unnamed000 = new std._Nil();
        ulong _Result = avu(bky((std.cj*)_This), @__unnamed000);
        return _Result;
    }

    internal static unsafe ulong avt(std.bo* _This) {
        std._Nil @__unnamed000 = new std._Nil();
        ulong _Result = avv(bla((std.cl*)_This), @__unnamed000);
        return _Result;
    }

    internal static unsafe ulong avu(std.dn* _This, std._Nil @__unnamed000) {
        ulong _Result = avw((std.ea*)_This);
        return _Result;
    }

    internal static unsafe std.dn* bky(std.cj* _This) {
        std.dn* _Result = bld(blb((std.dy*)_This));
        return _Result;
    }

    internal static unsafe ulong avv(std.dq* _This, std._Nil @__unnamed000) {
        ulong _Result = avx((std.ee*)_This);
        return _Result;
    }

    internal static unsafe std.dq* bla(std.cl* _This) {
        std.dq* _Result = blg(ble((std.ec*)_This));
        return _Result;
    }

    internal static unsafe std.dn* bld(std.dz* _This) {
        std.dn* _Result = (std.dn*)_This;
        return _Result;
    }

    internal static unsafe ulong avw(std.ea* _Al) {
        ulong _Result = avy(_Al);
        return _Result;
    }

    internal static unsafe std.dq* blg(std.ed* _This) {
        std.dq* _Result = (std.dq*)_This;
        return _Result;
    }

    internal static unsafe ulong avx(std.ee* _Al) {
        ulong _Result = avz(_Al);
        return _Result;
    }

    internal static unsafe ulong avy(std.ea* _This) {
        ulong _Result = 461168601842738790L;
        return _Result;
    }

    internal static unsafe ulong avz(std.ee* _This) {
        ulong _Result = 384307168202282325L;
        return _Result;
    }

    internal static unsafe void awa(std.ee* _Al, std.ef* _Ptr, std.fe* _Args) {
        awi(_Al, _Ptr, atu(_Args));
    }

    internal static unsafe std.dc* awb(std.bo* @__unnamed001, std.dc* _Node, std.ef* @__unnamed002) {
        std.dc* _Result = _Node;
        return _Result;
    }

    internal static unsafe std.dd* awc(std.dd* _Arg) {
        std.dd* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.dd* awd(std.dd* _Arg) {
        std.dd* _Result = _Arg;
        return _Result;
    }

    internal static unsafe void awe(std.ea* _Al, std.eb* _Ptr, std.fg* _Args) {
        awj(_Al, _Ptr, aty(_Args));
    }

    internal static unsafe std.da* awf(std.bn* @__unnamed001, std.da* _Node, std.eb* @__unnamed002) {
        std.da* _Result = _Node;
        return _Result;
    }

    internal static unsafe std.db* awg(std.db* _Arg) {
        std.db* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.db* awh(std.db* _Arg) {
        std.db* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Constructs an fe in place in the 16 bytes at _Ptr through awk; nothing is allocated.
    /// </summary>
    internal static unsafe void awi(std.ee* _Al, std.ef* _Ptr, std.fe* _Args) {
        std.ef* _Result = (std.ef*)@new(16uL, _Ptr);
        std.ef* _2;
        if (_Result != null) {
            _2 = awk(_Result, atu(_Args));
        } else {
            _2 = null;
        }
    }

    /// <summary>
    /// Constructs an fg in place in the 8 bytes at _Ptr through awl.
    /// </summary>
    internal static unsafe void awj(std.ea* _Al, std.eb* _Ptr, std.fg* _Args) {
        std.eb* _Result = (std.eb*)@new(8uL, _Ptr);
        std.eb* _2;
        if (_Result != null) {
            _2 = awl(_Result, aty(_Args));
        } else {
            _2 = null;
        }
    }

    /// <summary>
    /// True while LogManager.TestCallback holds a value; _This is not used.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool awr(Microsoft.Applications.Telemetry.Windows.LogManagerTestCallback* _This) {
        return Microsoft.Applications.Telemetry.Windows.LogManager.TestCallback != null;
    }

    /// <summary>
    /// Forwards to awm, with _This viewed as ITestCallback.
    /// </summary>
    internal static unsafe void awu(Microsoft.Applications.Telemetry.Windows.LogManagerTestCallback* _This) {
        awm((Microsoft.Applications.ITestCallback*)_This);
    }

    /// <summary>
    /// One-argument sm: returns _This.
    /// </summary>
    internal static unsafe std.au* sm(std.au* _This) {
        return _This;
    }

    /// <summary>
    /// Converts a Windows FILETIME count (100-nanosecond ticks, UTC) to DateTime. Negative or
    /// out-of-range values make FromFileTimeUtc throw ArgumentOutOfRangeException.
    /// </summary>
    internal static System.DateTime awy(long universalTime) {
        return System.DateTime.FromFileTimeUtc(universalTime);
    }
    /// <summary>
    /// Inverse of awy. ToFileTimeUtc throws for DateTime values earlier than a FILETIME of zero.
    /// </summary>
    internal static long awz(System.DateTime dt) {
        return dt.ToFileTimeUtc();
    }
    /// <summary>
    /// DateTime for a FILETIME of zero, the earliest value awy can return.
    /// </summary>
    internal static System.DateTime axa() {
        return System.DateTime.FromFileTimeUtc(0L);
    }
    /// <summary>
    /// Copies a string-to-string dictionary into a new Dictionary that uses the default comparer.
    /// </summary>
    internal static System.Collections.Generic.IDictionary<string, string> axb(System.Collections.Generic.IDictionary<string, string> source) {
        System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, string>> enumerator = null;
        System.Collections.Generic.Dictionary<string, string> target = null;

        enumerator = null;
        target = new System.Collections.Generic.Dictionary<string, string>();

        // A null source gives an empty dictionary rather than null.
        if (source != null) {
            for (enumerator = source.GetEnumerator(); enumerator.MoveNext(); ) {
                System.Collections.Generic.KeyValuePair<string, string> target_pair = enumerator.Current;
                System.Collections.Generic.KeyValuePair<string, string> @__unnamed000 = enumerator.Current;
                // Keys that collide under the default comparer (possible when the source used a
                // case-insensitive one) make Add throw ArgumentException.
                target.Add(target_pair.Key, @__unnamed000.Value);
            }
        }

        return target;
    }
    /// <summary>
    /// Same copy for string-to-double dictionaries, with the same null and duplicate-key behaviour.
    /// </summary>
    internal static System.Collections.Generic.IDictionary<string, double> axc(System.Collections.Generic.IDictionary<string, double> source) {
        System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, double>> enumerator = null;
        System.Collections.Generic.Dictionary<string, double> target = null;

        enumerator = null;
        target = new System.Collections.Generic.Dictionary<string, double>();

        if (source != null) {
            for (enumerator = source.GetEnumerator(); enumerator.MoveNext(); ) {
                System.Collections.Generic.KeyValuePair<string, double> target_pair = enumerator.Current;
                System.Collections.Generic.KeyValuePair<string, double> @__unnamed000 = enumerator.Current;
                target.Add(target_pair.Key, @__unnamed000.Value);
            }
        }

        return target;
    }

    /// <summary>
    /// Converts a bc map through axg.
    /// </summary>
    internal static unsafe System.Collections.Generic.IDictionary<string, string> axd(std.bc* map) {
        System.Collections.Generic.IDictionary<string, string> temp = axg(map);
        return temp;
    }

    internal static void axe(string message) {
    }

    /// <summary>
    /// True for null or empty strings; anj uses it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool axf(string platformString) {
        return string.IsNullOrEmpty(platformString);
    }

    /// <summary>
    /// 64-byte value of an ag iterator's node, obtained through yb and the pass-throughs axo and
    /// axq.
    /// </summary>
    internal static unsafe std.FixedBlock64A* axh(std.ag* _This) {
        std.FixedBlock64A* _Result = axo(yb(_This));
        return _Result;
    }

    /// <summary>
    /// axi and axj build ag iterators through the ts and tt overloads below.
    /// </summary>
    internal static unsafe std.ag* axi(std.bj* _This, std.ag* _Pnodevec) {
        ts(_This, _Pnodevec);
        return _Pnodevec;
    }

    internal static unsafe std.ag* axj(std.bj* _This, std.ag* _Pnodevec) {
        tt(_This, _Pnodevec);
        return _Pnodevec;
    }

    /// <summary>
    /// Value of an al iterator's dg node, obtained through aem.
    /// </summary>
    internal static unsafe std.eg* axk(std.al* _This) {
        std.eg* _Result = aem(*(std.dg**)_This);
        return _Result;
    }

    /// <summary>
    /// Head-node iterator for am.
    /// </summary>
    internal static unsafe std.al* axl(std.am* _This, std.al* _Pnodevec) {
        adq(_Pnodevec, *(std.dg**)adu((std.cn*)_This), ys((std.cn*)_This));
        return _Pnodevec;
    }

    /// <summary>
    /// Iterator for am on the node in the head's adt link, reached through abl.
    /// </summary>
    internal static unsafe std.al* axm(std.am* _This, std.al* _Pnodevec) {
        adq(_Pnodevec, *(std.dg**)abl(_This), ys((std.cn*)_This));
        return _Pnodevec;
    }

    internal static unsafe std.FixedBlock64A* axo(std.FixedBlock64A* _Val) {
        std.FixedBlock64A* _Result = axq(_Val);
        return _Result;
    }

    /// <summary>
    /// Head-node ag iterator for bj, with bjn as the container pointer.
    /// </summary>
    internal static unsafe std.ag* ts(std.bj* _This, std.ag* _Pnodevec) {
        yc(_Pnodevec, *(std.bx**)bjm((std.cf*)_This), bjn((std.cf*)_This));
        return _Pnodevec;
    }

    /// <summary>
    /// ag iterator on the node in the bj head's aab link.
    /// </summary>
    internal static unsafe std.ag* tt(std.bj* _This, std.ag* _Pnodevec) {
        yc(_Pnodevec, *(std.bx**)wb(_This), bjn((std.cf*)_This));
        return _Pnodevec;
    }

    /// <summary>
    /// Forwards to axr with the same arguments and returns _Pnodevec.
    /// </summary>
    internal static unsafe std.ek* axp(std.bc* _This, std.ek* _Pnodevec, std.av* _Keyval) {
        axr(_This, _Pnodevec, _Keyval);
        return _Pnodevec;
    }

    internal static unsafe std.FixedBlock64A* axq(std.FixedBlock64A* _Val) {
        std.FixedBlock64A* _Result = _Val;
        return _Result;
    }

    internal static unsafe std.av* axs(std.av* _Arg) {
        std.av* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Constructs an ft holding a reference to _Right, through axw.
    /// </summary>
    internal static unsafe std.ft* axt(std.ft* _This, std.av* _Right) {
        axw(_This, axs(_Right));
        return _This;
    }

    internal static unsafe std.au* axu(std.au* _This) {
        sm(_This);
        return _This;
    }

    /// <summary>
    /// Builds a bx node with aya from piecewise arguments, then passes the hint _Where, the node's
    /// value block and the node to ayb, which writes into _Pnodevec.
    /// </summary>
    internal static unsafe std.bh* axv(std.bj* _This, std.bh* _Pnodevec, std.ag _Where, std.piecewise_construct_t* _Unnamed_2, std.ft* _Val1, std.au* _Val2) {
        std.bx* _Pnode = aya((std.cf*)_This, axx(_Unnamed_2), axy(_Val1), axz(_Val2));
        ayb(_This, _Pnodevec, _Where, yf(_Pnode), _Pnode);
        return _Pnodevec;
    }

    internal static unsafe std.piecewise_construct_t* axx(std.piecewise_construct_t* _Arg) {
        std.piecewise_construct_t* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.ft* axy(std.ft* _Arg) {
        std.ft* _Result = _Arg;
        return _Result;
    }

    internal static unsafe std.au* axz(std.au* _Arg) {
        std.au* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Default-constructs an ag iterator with a zero node pointer, through zv.
    /// </summary>
    internal static unsafe std.ag* yc(std.ag* _This) {
        zv((std.bw*)_This);
        return _This;
    }

    /// <summary>
    /// Reads the count at bkt as unsigned.
    /// </summary>
    internal static unsafe ulong ayc(std.bj* _This) {
        ulong _Result = (ulong)*(long*)bkt((std.cf*)_This);
        return _Result;
    }

    /// <summary>
    /// Zeroes the node pointer, leaving a default iterator that points at no node.
    /// </summary>
    internal static unsafe std.bw* zv(std.bw* _This) {
        *(long*)_This = 0L;
        return _This;
    }

    /// <summary>
    /// Constructor that takes an _Exact_args_t tag and stores nothing.
    /// </summary>
    internal static unsafe std.au* ayd(std.au* _This, std._Exact_args_t @__unnamed000) {
        return _This;
    }

    /// <summary>
    /// Stores the address of _Arg, so the fu object holds a reference and _Arg must outlive it.
    /// </summary>
    internal static unsafe std.fu* aye(std.fu* _This, std.av* _Arg) {
        *(std.av**)_This = axs(_Arg);
        return _This;
    }

    /// <summary>
    /// ayf and ayg forward piecewise construction of a 64-byte value to ayh.
    /// </summary>
    internal static unsafe void ayf(std.dk* _Al, std.FixedBlock64A* _Ptr, std.piecewise_construct_t* _Unnamed_1, std.ft* _Val1, std.au* _Val2) {
        ayg((std.dw*)_Al, _Ptr, axx(_Unnamed_1), axy(_Val1), axz(_Val2));
    }

    internal static unsafe void ayg(std.dw* _Al, std.FixedBlock64A* _Ptr, std.piecewise_construct_t* _Unnamed_1, std.ft* _Val1, std.au* _Val2) {
        ayh(_Al, _Ptr, axx(_Unnamed_1), axy(_Val1), axz(_Val2));
    }

    /// <summary>
    /// Piecewise-constructs a 64-byte value from two tuples: default tag values select ayk's
    /// overload, and ayk does the work.
    /// </summary>
    internal static unsafe std.FixedBlock64A* ayj(std.FixedBlock64A* _This, std.piecewise_construct_t __unnamed000, std.ft* _Val1, std.au* _Val2) {
        std.ar tag_unnamed_2 = default(std.ar);
        std.at _Unnamed_1 = default(std.at);
        ayk(_This, _Val1, _Val2, _Unnamed_1, tag_unnamed_2);
        return _This;
    }

    internal static unsafe std.ft* ayl(std.ft* _Arg) {
        std.ft* _Result = _Arg;
        return _Result;
    }

    /// <summary>
    /// Reads back the std.av pointer that aye stored at the start of the tuple.
    /// </summary>
    internal static unsafe std.av* aym(std.ft* _Tuple) {
        std.av* _Result = axs(*(std.av**)_Tuple);
        return _Result;
    }

    /// <summary>
    /// Reports a failure that happened while an earlier load failure was being handled, keeping
    /// both exceptions.
    /// </summary>
    internal static void ayn(System.Exception innerException, System.Exception nestedException)
    {
        throw new b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    /// <summary>
    /// Throws ModuleLoadException with the given message.
    /// </summary>
    internal static void ayo(string errorMessage)
    {
        throw new b.ModuleLoadException(errorMessage);
    }

    /// <summary>
    /// Throws ModuleLoadException with the message and the inner exception.
    /// </summary>
    internal static void ayo(string errorMessage, System.Exception innerException)
    {
        throw new b.ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Registers handler with ModuleUninitializer; azl uses it to register azq.
    /// </summary>
    internal static void ayp(System.EventHandler handler)
    {
        b.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// True when __scrt_native_dllmain_reason is above 1: values 0 and 1 give false, 2 or more give
    /// true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        return __scrt_native_dllmain_reason > 1u;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe int ayt(void* cookie)
    {
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when ayu() holds and ra is false, or when ayv() holds, rg is false and native startup
    /// is still uninitialized. The second term is evaluated only if the first is false.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ayw()
    {
        return (ayu() && !ra) || (ayv() && !rg && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
    }

    /// <summary>
    /// Returns the current value of qy.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ayx()
    {
        return qy;
    }

    /// <summary>
    /// ayz, aza and azb reset the unload counter, the azq gate and isSafeToUnload to zero or false.
    /// </summary>
    internal static void ayz()
    {
        unloadHandlerCount = 0;
    }

    internal static void aza()
    {
        uninitializedFlag = 0;
    }

    internal static void azb()
    {
        isSafeToUnload = false;
    }

    /// <summary>
    /// azc through azf set each progress field back to NotStarted.
    /// </summary>
    internal static void azc()
    {
        startupProgress = b.Progress.NotStarted;
    }

    internal static void azd()
    {
        loadProgress = b.Progress.NotStarted;
    }

    internal static void aze()
    {
        shutdownProgress = b.Progress.NotStarted;
    }

    internal static void azf()
    {
        unloadProgress = b.Progress.NotStarted;
    }

    /// <summary>
    /// Records this step's failure message before calling ayy, so if ayy throws, azv reports this
    /// text.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe void azh(b.LanguageSupport* _This)
    {
        azw((fv*)_This, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        ayy();
    }

    /// <summary>
    /// Registers azq as the unload handler.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void azl(b.LanguageSupport* _This)
    {
        System.EventHandler SyntheticTempValue01 = new System.EventHandler(azq);
        // The message is set before ayp is called, so a failure inside ayp is reported as a
        // registration failure.
        azw((fv*)_This, "The C++ module failed to load during registration for the unload events.\n");
        ayp(SyntheticTempValue01);
    }

    /// <summary>
    /// Runs _app_exit_callback; azq and azr call it while tearing the module down.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static void azn()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Native-side shutdown: runs _exit_callback, clears ra and finally clears rg. It always
    /// returns 0.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe int azo(void* cookie)
    {
        _exit_callback();
        ra = false;
        // Only when rd is set does it also run _cexit, mark native startup as uninitialized and
        // clear rd.
        if (rd)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            rd = false;
        }
 
        rg = false;
        return 0;
    }

    /// <summary>
    /// Unload event handler. It acts only while unloadHandlerCount is nonzero, and the
    /// Interlocked.Exchange on uninitializedFlag lets only one caller through even if several
    /// events fire.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    [System.Security.SecurityCritical]
    internal static void azq(object sender, System.EventArgs e)
    {
        if (unloadHandlerCount != 0 && System.Threading.Interlocked.Exchange(ref uninitializedFlag, 1) == 0)
        {
            // Decrements rb and captures whether it reached 0 before azn runs, so azp is called
            // only by the caller that brought the count to 0.
            bool SyntheticTempValue01 = System.Threading.Interlocked.Decrement(ref rb) == 0;
            azn();
            if (SyntheticTempValue01)
            {
                azp();
            }
        }
    }

    /// <summary>
    /// Cleanup after a failed load: undoes azu's increment of rb, runs the exit callbacks, and
    /// calls azp when the count reaches 0.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    internal static unsafe void azr(b.LanguageSupport* _This, System.Exception innerException)
    {
        try
        {
            bool exitProcess = (System.Threading.Interlocked.Decrement(ref rb) == 0);
            azn();
            if (exitProcess)
            {
                azp();
            }
        }
        catch (System.Exception ex)
        {
            // Any exception during cleanup becomes ModuleLoadExceptionHandlerException, which
            // carries both the original failure and the new one.
            ayn(innerException, ex);
        }
        catch
        {
            // Throws that are not System.Exception land here and are reported with a null nested
            // exception.
            ayn(innerException, null);
        }
    }

    /// <summary>
    /// Allocates the message handle slot for _This through azy.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe b.LanguageSupport* azs(b.LanguageSupport* _This)
    {
        azy((fv*)_This);
        return _This;
    }

    /// <summary>
    /// Frees the message handle through azx.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe void azt(b.LanguageSupport* _This)
    {
        azx((fv*)_This);
    }

    /// <summary>
    /// Load entry point. The failure message is set, rb is incremented, and azm runs the remaining
    /// steps. On any exception the increment is undone through azr only if it happened, and ayo
    /// then throws ModuleLoadException with the latest message held by the handle.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState , System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static unsafe void azu(b.LanguageSupport* _This)
    {
        bool ok = false;
        // Prepares the constrained regions, so the finally block below runs without being
        // interrupted, which keeps the increment of rb and the setting of ok together.
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            azw((fv*)_This, "The C++ module failed to load.\n");
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                System.Threading.Interlocked.Increment(ref rb);
                ok = true;
            }

            azm(_This);
        }
        catch (System.Exception ex)
        {
            // ok is true only after the increment, so azr never decrements a count that was not
            // raised.
            if (ok)
            {
                azr(_This, ex);
            }
            // azv returns the message stored most recently, for example the registration text that
            // azl set.
            ayo(azv((fv*)_This), ex);
        }
        catch
        {
            if (ok)
            {
                azr(_This, null);
            }
            ayo(azv((fv*)_This), null);
        }
    }

    /// <summary>
    /// Reads the string target of the GCHandle whose value sits in the first 8 bytes of _This; azy
    /// must have run first.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe string azv(fv* _This)
    {
        System.IntPtr ptr = new System.IntPtr(*(long*)_This);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)ptr;
        return (string)handle.Target;
    }

    /// <summary>
    /// Sets the handle's target to value, replacing the previous message.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe fv* azw(fv* _This, string value)
    {
        System.IntPtr ptr = new System.IntPtr(*(long*)_This);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)ptr;
        handle.Target = value;
        return _This;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot, so the slot no longer holds the value of a freed
    /// handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void azx(fv* _This)
    {
        System.IntPtr ptr = new System.IntPtr(*(long*)_This);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)ptr;
        handle.Free();
        *(long*)_This = 0L;
    }

    /// <summary>
    /// Allocates a normal GCHandle with no target and stores its value in _This as a 64-bit
    /// integer.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe fv* azy(fv* _This)
    {
        System.IntPtr ptr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)_This = ptr.ToInt64();
        return _This;
    }
    /// <summary>
    /// Rebuilds the GCHandle from gcHandleToken and returns it boxed, or returns null when no token
    /// is stored.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe System.ValueType GetStoredHandle() {
        if (gcHandleToken != null) {
            System.IntPtr ptr = new System.IntPtr(gcHandleToken);
            return System.Runtime.InteropServices.GCHandle.FromIntPtr(ptr);
        }
        return null;
    }
    /// <summary>
    /// Sets gcHandleToken to null and passes value to bac.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void bab(object value) {
        gcHandleToken = null;
        bac(value);
    }
    /// <summary>
    /// True when bad() returns a non-null object.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool baf() {
        int num;
        if (bad() == null) {
            num = 0;
        } else {
            num = 1;
        }
        return (byte)num != 0;
    }
    /// <summary>
    /// Enters the counted section; bah must be called once for each call.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void bag() {
        // On the first entry, when baf is false, bab creates the object and lockDepth starts again
        // from 0; after that, every call adds 1.
        if (!baf()) {
            bab(new object());
            lockDepth = 0;
        }
        lockDepth = lockDepth + 1;
    }
    /// <summary>
    /// Leaves the counted section; when the depth returns to 0, bae runs. For example, bag, bag,
    /// bah, bah runs bae once, at the last call.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void bah() {
        lockDepth = lockDepth - 1;
        if (lockDepth == 0) {
            bae();
        }
    }
    /// <summary>
    /// Monitor.Enter on the object from bad(); that object must be non-null.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void bai() {
        System.Threading.Monitor.Enter(bad());
    }
    /// <summary>
    /// Monitor.Exit on the same object; it must follow a matching bai on the same thread.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void baj() {
        System.Threading.Monitor.Exit(bad());
    }
    /// <summary>
    /// Enters the monitor only when the lock object exists, and returns whether it did, so the
    /// caller knows whether to call bal.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bak() {
        bool result = false;
        if (baf()) {
            bai();
            result = true;
        }
        return result;
    }
    /// <summary>
    /// Exits the monitor only when the lock object exists, and returns whether it did.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bal() {
        bool result = false;
        if (baf()) {
            baj();
            result = true;
        }
        return result;
    }
    /// <summary>
    /// Enters the counted section and reports whether the lock object now exists.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool bam() {
        bag();
        return baf();
    }
    /// <summary>
    /// Leaves the counted section entered by bam.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void ban() {
        bah();
    }
    /// <summary>
    /// Sets up an exit list of 32 slots. The encoded block pointer is stored in rs and copied to
    /// rw, and rt becomes 32. Returns 1 on success and 0 when bam reports false.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe int _initatexit_m() {
        bool flag = true;
        int result = 0;
        if (bam() == flag) {
            // 0x100 = 256 bytes, that is 32 pointers of 8 bytes each. AllocHGlobal throws
            // OutOfMemoryException instead of returning null.
            System.IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(0x100);
            rs = (delegate*<void>*)EncodePointer(ptr.ToPointer());
            rw = rs;
            rt = 32uL;
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// Same setup for the app-domain exit list.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe int _initatexit_app_domain() {
        bool flag = true;
        if (bam() == flag) {
            // Begin and end are set to the same encoded pointer, which marks the list as empty,
            // and the slot count becomes 32.
            System.IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(0x100);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(ptr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32uL;
        }
        // Returns 1 in every case, even when bam reports false and nothing was allocated.
        return 1;
    }
    /// <summary>
    /// Module handle of the module that defines b.ThisModule.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static ModuleHandle GetCurrentModuleHandle() {
        ModuleHandle result = typeof(b.ThisModule).Module.ModuleHandle;
        return result;
    }
    /// <summary>
    /// Treats the pointer value as a metadata method token, resolves it in this module and returns
    /// the method's native entry point.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe delegate*<void*> GetModulePointerToFixup(delegate*<void*> methodToken) {
        // Only the low 32 bits survive the int cast. ResolveMethodHandle throws when the token
        // does not name a method in this module.
        System.IntPtr ptr = GetCurrentModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer();
        return (delegate*<void*>)ptr.ToPointer();
    }
}
