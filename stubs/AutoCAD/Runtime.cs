// Stand-in for AutoCAD's runtime API (Autodesk.AutoCAD.Runtime) and its geometry, colour and layer
// namespaces, with only what the plug-in calls; AutoCAD is not here.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>What AutoCAD calls on a loaded plug-in: Initialize on NETLOAD, Terminate on unloading.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public abstract class RXObject : IDisposable
    {
        public static RXClass GetClass(Type type) { return new RXClass(type); }
        public virtual object Clone() { return MemberwiseClone(); }
        public void Dispose() { }
    }

    public class RXClass
    {
        private readonly Type _Type;
        internal RXClass(Type type) { _Type = type; }
        public bool IsDerivedFrom(RXClass other) { return other._Type.IsAssignableFrom(_Type); }
    }

    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    public class DynamicLinker
    {
        /// <summary>The product's language; here the process's UI culture (LANG=de_DE.UTF-8 gives 1031).</summary>
        public int ProductLcid { get { return CultureInfo.CurrentUICulture.LCID; } }
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public static readonly Point3d Origin = new Point3d(0, 0, 0);
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z); }
    }
}

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>Empty: the plug-in only imports this namespace.</summary>
    public class Color { }
}

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>Empty: the plug-in only imports this namespace.</summary>
    public class LayerFilter { }
}
