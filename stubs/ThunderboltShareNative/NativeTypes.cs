// Stand-in for the native types of the Thunderbolt Share engine (MFC app container, Winsock initializer,
// PCSyncLib engines, UIBase nodes, Base records, ATL time), which are not in the repository.
// The wrapper in 002 holds pointers to these types. Here each one is an unmanaged struct allocated with
// NativeMemory; its first field is a GCHandle that reaches the managed implementation in this folder.
using System.Runtime.InteropServices;
using ThunderboltShare;
using ThunderboltShareNative;

namespace ThunderboltShareNative
{
    internal static unsafe class NativeObject
    {
        public static T* Create<T>(object impl) where T : unmanaged
        {
            T* p = (T*)NativeMemory.AllocZeroed((nuint)sizeof(T));
            *(nint*)p = GCHandle.ToIntPtr(GCHandle.Alloc(impl));
            return p;
        }

        public static TImpl Get<TImpl>(nint handle)
        {
            return (TImpl)GCHandle.FromIntPtr(handle).Target;
        }

        public static void Destroy<T>(T* p) where T : unmanaged
        {
            if (p == null)
            {
                return;
            }
            nint handle = *(nint*)p;
            if (handle != 0)
            {
                GCHandle.FromIntPtr(handle).Free();
            }
            NativeMemory.Free(p);
        }
    }
}

internal unsafe struct CThunderboltShareMfcAppContainer
{
    private nint m_Handle;

    internal AppContainer Impl => NativeObject.Get<AppContainer>(m_Handle);

    public static CThunderboltShareMfcAppContainer* Create(string home)
    {
        return NativeObject.Create<CThunderboltShareMfcAppContainer>(new AppContainer(home));
    }

    public static void Destroy(CThunderboltShareMfcAppContainer* p)
    {
        NativeObject.Destroy(p);
    }
}

namespace Transports
{
    // Winsock needs WSAStartup once per process; .NET sockets start it themselves, so this only counts users
    internal unsafe struct CWinsockInitializer
    {
        private static int s_Users;

        private int m_Started;

        public static CWinsockInitializer* Create()
        {
            var p = (CWinsockInitializer*)NativeMemory.AllocZeroed((nuint)sizeof(CWinsockInitializer));
            p->m_Started = 1;
            Interlocked.Increment(ref s_Users);
            return p;
        }

        public static void Destroy(CWinsockInitializer* p)
        {
            if (p != null && p->m_Started != 0)
            {
                Interlocked.Decrement(ref s_Users);
                NativeMemory.Free(p);
            }
        }
    }
}

namespace PCSyncLib
{
    internal unsafe struct CSyncEngine
    {
        private nint m_Handle;

        internal SyncEngine Impl => NativeObject.Get<SyncEngine>(m_Handle);

        public UIBase.IUiNode* GetUiNodes()
        {
            return Impl.GetUiNodes();
        }
    }

    internal unsafe struct CMigrationEngine
    {
        private nint m_Handle;

        internal MigrationEngine Impl => NativeObject.Get<MigrationEngine>(m_Handle);

        public UIBase.IUiNode* GetUiNodes()
        {
            return Impl.GetUiNodes();
        }
    }
}

namespace UIBase
{
    internal unsafe struct IUiNode
    {
        private nint m_Handle;

        internal UiNode Impl => NativeObject.Get<UiNode>(m_Handle);

        public uint GetSelectedCount()
        {
            return Impl.GetSelectedCount();
        }

        public uint GetChildCount()
        {
            return (uint)Impl.Children.Count;
        }

        public IUiNode* GetChild(uint index)
        {
            return Impl.Children[(int)index].Native;
        }
    }
}

namespace Base
{
    // A counted reference to a UIBase node, as held by each CoreUiNode
    internal unsafe struct NativeUiNode
    {
        private UIBase.IUiNode* m_pNode;

        internal UiNode Impl => m_pNode->Impl;

        public static NativeUiNode* Create(UIBase.IUiNode* node)
        {
            var p = (NativeUiNode*)NativeMemory.AllocZeroed((nuint)sizeof(NativeUiNode));
            p->m_pNode = node;
            return p;
        }

        public static void Destroy(NativeUiNode* p)
        {
            NativeMemory.Free(p);
        }
    }

    // drive-migration task
    internal unsafe struct NativeDriveMigrationTask
    {
        private nint m_Handle;

        internal DriveMigrationTask Impl => NativeObject.Get<DriveMigrationTask>(m_Handle);
    }

    // folder filter
    internal unsafe struct NativeFolderFilter
    {
        private nint m_Handle;

        internal FolderFilter Impl => NativeObject.Get<FolderFilter>(m_Handle);
    }

    // folder-migration task
    internal unsafe struct NativeFolderMigrationTask
    {
        private nint m_Handle;

        internal FolderMigrationTask Impl => NativeObject.Get<FolderMigrationTask>(m_Handle);
    }

    // file system of one computer
    internal unsafe struct NativeFileSystem
    {
        private nint m_Handle;

        internal FileSystem Impl => NativeObject.Get<FileSystem>(m_Handle);
    }

    // passes the engine's progress on to the wrapper's ICoreProgress
    internal unsafe struct NativeProgressConverter
    {
        private nint m_Handle;

        internal ICoreProgress Progress => NativeObject.Get<ICoreProgress>(m_Handle);
    }
}

namespace ATL
{
    // __time64_t: seconds since 1970-01-01 UTC
    internal unsafe struct CTime
    {
        private long m_Time;

        public static CTime FromDateTime(DateTime time)
        {
            return new CTime { m_Time = new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeSeconds() };
        }
    }
}
