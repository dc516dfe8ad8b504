/*
 * Log categories numbered 1 to 10 in declaration order, Dashboard first.
 */
namespace Dashboard.Backend.DAL.Enums
{
    public static class Enums
    {
        public enum LogType { Dashboard = 1, File, Forms, Menu, Packages, Page, PageType, Pcom, Publish, Setting }
    }
}
