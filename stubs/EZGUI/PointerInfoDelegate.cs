// Stand-in for EZ GUI's PointerInfoDelegate (EZ GUI): a UIManager pointer listener.
public delegate void PointerInfoDelegate(POINTER_INFO ptr);
