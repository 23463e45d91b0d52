using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// アセンブリに関する一般情報は以下の属性セットをとおして制御されます。
// アセンブリに関連付けられている情報を変更するには、
// これらの属性値を変更してください。
[assembly: AssemblyTitle("Common.AppModel")]
[assembly: AssemblyDescription("")]               
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Selnevel Inc.")]               
[assembly: AssemblyProduct("Common.AppModel")]      
[assembly: AssemblyCopyright("Copyright © SELNEVEL INC. 2015")]

// ComVisible を false に設定すると、その型はこのアセンブリ内で COM コンポーネントから 
// 参照不可能になります。COM からこのアセンブリ内の型にアクセスする場合は、
// その型の ComVisible 属性を true に設定してください。
[assembly: ComVisible(true)]

[assembly: AssemblyVersion("4.0.1.4")]
