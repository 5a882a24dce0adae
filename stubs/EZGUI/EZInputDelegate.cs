// Stand-in for EZ GUI's EZInputDelegate (EZ GUI).
public delegate void EZInputDelegate(ref POINTER_INFO ptr);
