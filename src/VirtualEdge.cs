using NetTopologySuite.Geometries;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>
    /// A generated edge linking a connection point to a localizable entity, carrying its line
    /// string. Name is computed on every read as the connection point name, " =&gt; ", and the
    /// entity name, so ConnectionPoint must be set before Name is read.
    /// </summary>
    internal class VirtualEdge : VirtualMapEntityBase
    {
        public VirtualEdge()
        {
            TypeName = typeof(VirtualEdge).Name;
        }

        public LineString? LineString { get; init; }

        public ConnectionPoint? ConnectionPoint { get; init; }

        public ILocalizableEntity LocalizableEntity { get; init; } = null!;

        public override string? Name { get => BuildName(); }

        private string BuildName()
        {
            return this.ConnectionPoint!.Name + " => " + LocalizableEntity.Name;
        }
    }
}
