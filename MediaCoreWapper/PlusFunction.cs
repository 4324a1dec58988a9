using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MediaCoreWapper
{
    /// <summary>
    /// 参数的传递方式
    /// </summary> 
    public enum ModePass
    {
        /// <summary>
        /// 按值传递
        /// </summary>
        ByValue = 1,
        /// <summary>
        /// 传递引用
        /// </summary>
        ByRef = 2
    }

    /// <summary>
    /// 函数库中函的调用
    /// </summary>
    class PlusFunction
    {
        /// <summary>
        /// All stubs are emitted into dynamic assemblies that only run, and cannot be saved. The
        /// name below is reused for each one.
        /// </summary>
        private AssemblyName MyAssemblyName;
        private AssemblyBuilder MyAssemblyBuilder;
        private ModuleBuilder MyModuleBuilder;
        private IntPtr hModule = IntPtr.Zero;
        /// <summary>
        /// Export name to entry-point address, filled only by the single-argument LoadFun.
        /// </summary>
        private Dictionary<string, IntPtr> FunctionMap = new Dictionary<string, IntPtr>();
        /// <summary>
        /// Export name to built stub. The key is the name alone, so the first call fixes the
        /// signature, and later calls with other types get that same stub. UnLoadDll empties it.
        /// </summary>
        private Dictionary<string, MethodInfo> MethodInfoMap = new Dictionary<string, MethodInfo>();

        /// <summary> 
        /// 初始化导入的函数库 
        /// </summary> 
        /// <param name="HMODULE">所加载的函数库模块</param> 
        public void LoadDll(IntPtr HMODULE)
        {
            // A zero module handle is rejected here, so LoadFun can treat a zero hModule as
            // "LoadDll not called".
            if (HMODULE == IntPtr.Zero)
                throw (new Exception("所传入的函数库模块的句柄为空"));
            hModule = HMODULE;
            this.MyAssemblyName = new AssemblyName();
            this.MyAssemblyName.Name = "InvokeFun";
            this.MyAssemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(MyAssemblyName, AssemblyBuilderAccess.Run);
        }

        /// <summary> 
        /// 卸载导入的函数库
        /// </summary> 
        public void UnLoadDll()
        {
            hModule = IntPtr.Zero;
            FunctionMap.Clear();
            MethodInfoMap.Clear();
        }

        /// <summary> 
        /// 初始化函数库中的函数入口点
        /// </summary> 
        /// <param name="lpProcName">函数名</param>
        public void LoadFun(String lpProcName)
        {
            if (hModule == IntPtr.Zero)
                throw (new Exception("函数库模块的句柄为空，确保已进行加载dll操作"));
            // The address is only looked up once per name, and a missing export throws instead of
            // being stored as zero.
            if (!FunctionMap.ContainsKey(lpProcName))
            {
                IntPtr ptr = GetProcAddress(hModule, lpProcName);
                if (ptr == IntPtr.Zero)
                {
                    throw (new Exception("没有找到：" + lpProcName + "这个函数的入口点"));
                }
                FunctionMap.Add(lpProcName, ptr);
            }
        }

        /// <summary> 
        /// 返回方法的方法体 
        /// </summary>
        /// <param name="Function_Name">所要加载的函数名称</param>
        /// <param name="TypeArray_parameterType">所要加载的函数需要的参数</param>
        /// <param name="ModePassArray_Parameter">所加载的函数传参数方式</param>
        /// <param name="Type_Return">所加载的函数的返回值</param>
        /// <returns>返回加载过的函数</returns>
        // One caller at a time: the module builder fields and the cache are shared, and GifWapper
        // builds its stubs on the converting thread and on the one that reads the progress.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public MethodInfo LoadFun(String Function_Name, Type[] TypeArray_parameterType,
            ModePass[] ModePassArray_Parameter, Type Type_Return,
            CallingConvention call = CallingConvention.StdCall)
        {
            if (hModule == IntPtr.Zero)
                throw (new Exception("函数库模块的句柄为空，请确保已进行LoadDll操作"));
            // A cached stub is returned before any lookup, so a name that was built once never
            // reaches GetProcAddress again.
            if (MethodInfoMap.ContainsKey(Function_Name))
                return MethodInfoMap[Function_Name];
            IntPtr ptr = GetProcAddress(hModule, Function_Name);
            if (ptr == IntPtr.Zero)
            {
                throw (new Exception("没有找到：" + Function_Name + "这个函数的入口点"));
            }
            // Each export gets its own new assembly and module. This is needed because
            // CreateGlobalFunctions can run only once per module, and later methods cannot be
            // added after it.
            MyAssemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(MyAssemblyName, AssemblyBuilderAccess.Run);
            MyModuleBuilder = MyAssemblyBuilder.DefineDynamicModule("InvokeDll");
            int i;
            // A ByRef parameter is declared as a reference, so the native side gets the address
            // of the caller's argument, and Invoke hands the written value back in its array.
            Type[] parameterTypes = (Type[])TypeArray_parameterType.Clone();
            for (i = 0; i < ModePassArray_Parameter.Length; i++)
            {
                if (ModePassArray_Parameter[i] == ModePass.ByRef)
                    parameterTypes[i] = parameterTypes[i].MakeByRefType();
            }
            MethodBuilder stub = MyModuleBuilder.DefineGlobalMethod(Function_Name, MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Static, Type_Return, parameterTypes);
            ILGenerator il = stub.GetILGenerator();
            // Arguments are pushed in order. The mode array must have one entry per parameter
            // type, or the stub pushes the wrong number of values for the call.
            for (i = 0; i < ModePassArray_Parameter.Length; i++)
            {
                switch (ModePassArray_Parameter[i])
                {
                    case ModePass.ByValue:
                        il.Emit(OpCodes.Ldarg, i);
                        break;
                    case ModePass.ByRef:
                        // The argument is already the caller's reference.
                        il.Emit(OpCodes.Ldarg, i);
                        break;
                    default:
                        throw (new Exception("第" + (i + 1).ToString() + "个参数没有给定正确的传递方式"));
                }
            }
            // The entry address is baked into the stub as a constant matching the pointer width.
            // The stub is only valid while the module stays loaded at that address.
            if (IntPtr.Size == 4)
            {
                il.Emit(OpCodes.Ldc_I4, ptr.ToInt32());
            }
            else if (IntPtr.Size == 8)
            {
                il.Emit(OpCodes.Ldc_I8, ptr.ToInt64());
            }
            else
            {
                throw new PlatformNotSupportedException();
            }
            // Calls the entry address directly, with the given calling convention (StdCall by
            // default). The types must match the native export exactly, or the stack and return
            // value will be wrong.
            il.EmitCalli(OpCodes.Calli, call, Type_Return, parameterTypes);
            il.Emit(OpCodes.Ret);
            MyModuleBuilder.CreateGlobalFunctions();
            MethodInfo method = MyModuleBuilder.GetMethod(Function_Name);
            MethodInfoMap.Add(Function_Name, method);
            return method;
        }

        /// <summary> 
        /// 调用用委托调入的函数 
        /// </summary> 
        /// <param name="method">要调用的函数</param> 
        /// <param name="ObjArray_Parameter">所要传送的参数</param> 
        /// <returns>被调用函数的返回值</returns> 
        public Object Invoke(MethodInfo method, Object[] ObjArray_Parameter)
        {
            // Goes through reflection, so arguments and results are boxed. A void export returns
            // null, and a wrong argument count or type throws here.
            return method.Invoke(null, ObjArray_Parameter);
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);
    }
}
