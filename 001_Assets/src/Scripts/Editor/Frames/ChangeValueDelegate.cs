public delegate void ChangeValueDelegate(float part);
