using System.Reflection;

// Read by Application.ProductVersion for the install log.
[assembly: AssemblyVersion("1.0.0.0")]
