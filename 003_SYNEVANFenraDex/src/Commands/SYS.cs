namespace SYNEVAN.FenraDex.Commands
{
    public static class SYS
    {
        public static class Project
        {
            public const string Name_CODE = "Name_CODE";
            public const string Name_GUID = "Name_GUID";
            public const string Name_PrjName = "Name_PrjName";
        }
    }
}
