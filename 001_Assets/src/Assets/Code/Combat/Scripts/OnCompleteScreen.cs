public delegate void OnCompleteScreen(ref float delay);
