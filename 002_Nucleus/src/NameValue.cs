namespace Nucleus
{
    /// <summary>
    /// Combines a name string and a value object
    /// Used for the AddMeshes method in NucleusModel, to allow multiple meshes with empty names
    /// Name - Name of the Mesh
    /// Value - Filepath to the Mesh
    /// </summary>
    public class NameValue
    {
        public string Name { get; set; }
        public object Value { get; set; }

        /// <summary>
        /// Returns Name as it stands, so a null Name yields null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
