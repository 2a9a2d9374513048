namespace Sellerix.Types.Interfaces;

/// <summary>
/// Marks a DTO that carries the changed properties of a record.
/// </summary>
public interface IBaseDTO
{
}
