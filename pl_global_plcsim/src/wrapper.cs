/*
 * Bridges a managed PLC simulator class to a native owner object: allowClose, notifyClose, the
 * run-mode override and the config accessors forward to Module1 functions with the stored owner
 * pointer. Strings cross the boundary as unmanaged UTF-16 buffers. The owner is stored before
 * initLang, Init and fileNew run, so overrides they may reach already have it.
 */
using System;
using System.Runtime.InteropServices;
using plcsim;

namespace pl_global_plcsim
{
    class wrapper : plcsim.PLCsim, IDisposable
    {
        #region unmanaged

        /// <summary>
        /// Native object passed back on every forwarding call; nothing here frees it.
        /// </summary>
        unsafe object_global_plcsim* owner;

        #endregion

        #region constructor/destructor

        public unsafe wrapper(object_global_plcsim* owner, String init, IntPtr parentWindow)
        : base(parentWindow)
        {
            // Set before the init steps below, so any override they reach already has the owner.
            this.owner = owner;

            // init process part
            initLang();
            Init(init);

            // create new file
            fileNew();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                #region destroy managed

                #endregion
            }
            else
            {
                #region destroy unmanaged
                #endregion
            }
        }

        public sealed override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region method wrapper

        public override unsafe bool allowClose()
        {
            return Module1.object_global_plcsim_allowClose(owner);
        }
        public override unsafe bool notifyClose()
        {
            return Module1.object_global_plcsim_notifyClose(owner);
        }
        public override unsafe void trySetRunMode(runModes runMode)
        {
            // The native side takes a bool, true only for runModes.RUN and false for every other
            // mode.
            Module1.object_global_plcsim_trySetRunMode(
                owner,
                runMode == runModes.RUN
            );
        }
        public override unsafe void SetConfigString(
            String key, String value
        )
        {
            // Both strings are copied into HGlobal UTF-16 buffers for the native call and freed as
            // soon as it returns.
            var _key = Marshal.StringToHGlobalUni(key).ToPointer();
            var _value = Marshal.StringToHGlobalUni(value).ToPointer();
            Module1.object_global_plcsim_set_config_string(owner, (char*)_key, (char*)_value);
            Marshal.FreeHGlobal(new IntPtr(_key));
            Marshal.FreeHGlobal(new IntPtr(_value));
        }
        public override unsafe String GetConfigString(
            String key
        )
        {
            var _key = Marshal.StringToHGlobalUni(key).ToPointer();
            char* result = Module1.object_global_plcsim_get_config_string(owner, (char*)_key);
            Marshal.FreeHGlobal(new IntPtr(_key));
            // A null pointer yields null. Otherwise the text is copied into a managed String
            // before the unlock call, so the returned value does not depend on the native buffer
            // afterwards.
            String tmpResult = (result == null) ? null : new String(result);
            Module1.object_global_plcsim_get_config_string_unlock(owner);
            return tmpResult;
        }

        #endregion
    }
}
