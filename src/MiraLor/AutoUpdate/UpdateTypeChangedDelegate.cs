/*
 * Parameterless callback type for a change of update type.
 */
namespace MiraLor.AutoUpdate
{
    public delegate void UpdateTypeChangedDelegate();
}
