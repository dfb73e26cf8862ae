using System.Reflection;

[assembly: AssemblyVersion("2.6.3.169")]
