// Build-side file: the adapters' bare "ViewHolder" means RecyclerView.ViewHolder, as it
// did in the Android build, where the support library's nested type was in scope for them.
global using ViewHolder = Android.Support.V7.Widget.RecyclerView.ViewHolder;
