/*
 * Declares a static class GeneralEnums that holds no members.
 */
namespace Dashboard.Dto.Enums;

public static class GeneralEnums
{
}
