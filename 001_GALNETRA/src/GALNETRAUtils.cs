namespace GALNETRA
{
    public static class GALNETRAUtils
    {
        // The atom with that uid, or null when the scene has none.
        public static Atom GetAtomById_p67(string id)
        {
            return SuperController.singleton.GetAtomByUid(id);
        }
    }
}
