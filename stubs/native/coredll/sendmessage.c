/* Stands in for SendMessage of the Windows CE system library coredll.dll, as the handheld's
 * Save Reading page uses it: LB_GETITEMHEIGHT asks a list box for the height of its items.
 * The window is a Mono WinForms control of this same process, so the control itself answers:
 * Control.FromHandle(hWnd).ItemHeight, reached through Mono's embedding API (exported by the
 * mono executable that runs the program). The code sends no other message; they give 0. */

typedef struct _MonoImage MonoImage;
typedef struct _MonoClass MonoClass;
typedef struct _MonoMethod MonoMethod;
typedef struct _MonoObject MonoObject;
typedef struct _MonoProperty MonoProperty;

extern MonoImage *mono_image_loaded(const char *name);
extern MonoClass *mono_class_from_name(MonoImage *image, const char *name_space, const char *name);
extern MonoMethod *mono_class_get_method_from_name(MonoClass *klass, const char *name, int param_count);
extern MonoObject *mono_runtime_invoke(MonoMethod *method, void *obj, void **params, MonoObject **exc);
extern MonoClass *mono_object_get_class(MonoObject *obj);
extern MonoProperty *mono_class_get_property_from_name(MonoClass *klass, const char *name);
extern MonoMethod *mono_property_get_get_method(MonoProperty *prop);
extern void *mono_object_unbox(MonoObject *obj);

#define LB_GETITEMHEIGHT 0x1A1
#define LB_ERR (-1)

int SendMessage(void *hWnd, unsigned int Msg, int wParam, int lParam)
{
    MonoImage *forms;
    MonoClass *control;
    MonoProperty *itemHeight;
    MonoObject *list, *height, *exc = 0;
    void *args[1];

    (void)wParam;
    (void)lParam;
    if (Msg != LB_GETITEMHEIGHT)
        return 0;
    forms = mono_image_loaded("System.Windows.Forms");
    if (!forms)
        return LB_ERR;
    control = mono_class_from_name(forms, "System.Windows.Forms", "Control");
    args[0] = &hWnd;
    list = mono_runtime_invoke(mono_class_get_method_from_name(control, "FromHandle", 1), 0, args, &exc);
    if (exc || !list)
        return LB_ERR;
    itemHeight = mono_class_get_property_from_name(mono_object_get_class(list), "ItemHeight");
    if (!itemHeight)
        return LB_ERR;
    height = mono_runtime_invoke(mono_property_get_get_method(itemHeight), list, 0, &exc);
    if (exc || !height)
        return LB_ERR;
    return *(int *)mono_object_unbox(height);
}
