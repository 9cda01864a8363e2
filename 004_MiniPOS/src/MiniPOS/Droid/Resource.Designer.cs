#pragma warning disable 1591

namespace MiniPOS.Droid {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
  public partial class Resource {
    static Resource() {
      global::Android.Runtime.ResourceIdManager.UpdateIdValues();
    }

    public Resource() {
    }

    public class Animation {

      // aapt resource value: 0x7f010000
      public const int abc_fade_in = 2130771968;

      // aapt resource value: 0x7f010001
      public const int abc_fade_out = 2130771969;

      // aapt resource value: 0x7f010002
      public const int abc_grow_fade_in_from_bottom = 2130771970;

      // aapt resource value: 0x7f010003
      public const int abc_popup_enter = 2130771971;

      // aapt resource value: 0x7f010004
      public const int abc_popup_exit = 2130771972;

      // aapt resource value: 0x7f010005
      public const int abc_shrink_fade_out_from_bottom = 2130771973;

      // aapt resource value: 0x7f010006
      public const int abc_slide_in_bottom = 2130771974;

      // aapt resource value: 0x7f010007
      public const int abc_slide_in_top = 2130771975;

      // aapt resource value: 0x7f010008
      public const int abc_slide_out_bottom = 2130771976;

      // aapt resource value: 0x7f010009
      public const int abc_slide_out_top = 2130771977;

      // aapt resource value: 0x7f01000a
      public const int abc_tooltip_enter = 2130771978;

      // aapt resource value: 0x7f01000b
      public const int abc_tooltip_exit = 2130771979;

      // aapt resource value: 0x7f01000c
      public const int btn_checkbox_indeterminate_to_checked_box_inner_merged_animation = 2130771980;

      // aapt resource value: 0x7f01000d
      public const int btn_checkbox_indeterminate_to_checked_box_outer_merged_animation = 2130771981;

      // aapt resource value: 0x7f01000e
      public const int btn_checkbox_indeterminate_to_checked_icon_null_animation = 2130771982;

      // aapt resource value: 0x7f01000f
      public const int btn_checkbox_to_checked_box_inner_merged_animation = 2130771983;

      // aapt resource value: 0x7f010010
      public const int btn_checkbox_to_checked_box_outer_merged_animation = 2130771984;

      // aapt resource value: 0x7f010011
      public const int btn_checkbox_to_checked_icon_null_animation = 2130771985;

      // aapt resource value: 0x7f010012
      public const int btn_checkbox_to_indeterminate_from_checked_box_inner_merged_animation = 2130771986;

      // aapt resource value: 0x7f010013
      public const int btn_checkbox_to_indeterminate_from_checked_icon_null_animation = 2130771987;

      // aapt resource value: 0x7f010014
      public const int btn_checkbox_to_indeterminate_from_unchecked_box_inner_merged_animation = 2130771988;

      // aapt resource value: 0x7f010015
      public const int btn_checkbox_to_indeterminate_from_unchecked_box_outer_merged_animation = 2130771989;

      // aapt resource value: 0x7f010016
      public const int btn_checkbox_to_indeterminate_from_unchecked_icon_null_animation = 2130771990;

      // aapt resource value: 0x7f010017
      public const int btn_checkbox_to_unchecked_box_inner_merged_animation = 2130771991;

      // aapt resource value: 0x7f010018
      public const int btn_checkbox_to_unchecked_check_path_merged_animation = 2130771992;

      // aapt resource value: 0x7f010019
      public const int btn_checkbox_to_unchecked_from_indeterminate_box_inner_merged_animation = 2130771993;

      // aapt resource value: 0x7f01001a
      public const int btn_checkbox_to_unchecked_from_indeterminate_check_path_merged_animation = 2130771994;

      // aapt resource value: 0x7f01001b
      public const int btn_checkbox_to_unchecked_from_indeterminate_icon_null_animation = 2130771995;

      // aapt resource value: 0x7f01001c
      public const int btn_checkbox_to_unchecked_icon_null_animation = 2130771996;

      // aapt resource value: 0x7f01001d
      public const int btn_radio_to_off_mtrl_dot_group_animation = 2130771997;

      // aapt resource value: 0x7f01001e
      public const int btn_radio_to_off_mtrl_ring_outer_animation = 2130771998;

      // aapt resource value: 0x7f01001f
      public const int btn_radio_to_off_mtrl_ring_outer_path_animation = 2130771999;

      // aapt resource value: 0x7f010020
      public const int btn_radio_to_on_mtrl_dot_group_animation = 2130772000;

      // aapt resource value: 0x7f010021
      public const int btn_radio_to_on_mtrl_ring_outer_animation = 2130772001;

      // aapt resource value: 0x7f010022
      public const int btn_radio_to_on_mtrl_ring_outer_path_animation = 2130772002;

      // aapt resource value: 0x7f010023
      public const int design_bottom_sheet_slide_in = 2130772003;

      // aapt resource value: 0x7f010024
      public const int design_bottom_sheet_slide_out = 2130772004;

      // aapt resource value: 0x7f010025
      public const int design_snackbar_in = 2130772005;

      // aapt resource value: 0x7f010026
      public const int design_snackbar_out = 2130772006;

      // aapt resource value: 0x7f010029
      public const int EnterFromLeft = 2130772009;

      // aapt resource value: 0x7f01002a
      public const int EnterFromRight = 2130772010;

      // aapt resource value: 0x7f010027
      public const int enter_from_left = 2130772007;

      // aapt resource value: 0x7f010028
      public const int enter_from_right = 2130772008;

      // aapt resource value: 0x7f01002d
      public const int ExitToLeft = 2130772013;

      // aapt resource value: 0x7f01002e
      public const int ExitToRight = 2130772014;

      // aapt resource value: 0x7f01002b
      public const int exit_to_left = 2130772011;

      // aapt resource value: 0x7f01002c
      public const int exit_to_right = 2130772012;

      // aapt resource value: 0x7f01002f
      public const int fragment_close_enter = 2130772015;

      // aapt resource value: 0x7f010030
      public const int fragment_close_exit = 2130772016;

      // aapt resource value: 0x7f010031
      public const int fragment_fade_enter = 2130772017;

      // aapt resource value: 0x7f010032
      public const int fragment_fade_exit = 2130772018;

      // aapt resource value: 0x7f010033
      public const int fragment_fast_out_extra_slow_in = 2130772019;

      // aapt resource value: 0x7f010034
      public const int fragment_open_enter = 2130772020;

      // aapt resource value: 0x7f010035
      public const int fragment_open_exit = 2130772021;

      // aapt resource value: 0x7f010036
      public const int SfChart_Fade_In = 2130772022;

      // aapt resource value: 0x7f010037
      public const int SfChart_Fade_Out = 2130772023;

      // aapt resource value: 0x7f010038
      public const int SfChart_Scale_In = 2130772024;

      // aapt resource value: 0x7f010039
      public const int SfChart_Scale_Out = 2130772025;

      static Animation() {
        global::Android.Runtime.ResourceIdManager.UpdateIdValues();
      }

      private Animation() {
      }
    }

    public class Animator {

      // aapt resource value: 0x7f020000
      public const int design_appbar_state_list_animator = 2130837504;

      // aapt resource value: 0x7f020001
      public const int design_fab_hide_motion_spec = 2130837505;

      // aapt resource value: 0x7f020002
      public const int design_fab_show_motion_spec = 2130837506;

      // aapt resource value: 0x7f020003
      public const int mtrl_btn_state_list_anim = 2130837507;

      // aapt resource value: 0x7f020004
      public const int mtrl_btn_unelevated_state_list_anim = 2130837508;

      // aapt resource value: 0x7f020005
      public const int mtrl_chip_state_list_anim = 2130837509;

      // aapt resource value: 0x7f020006
      public const int mtrl_fab_hide_motion_spec = 2130837510;

      // aapt resource value: 0x7f020007
      public const int mtrl_fab_show_motion_spec = 2130837511;

      // aapt resource value: 0x7f020008
      public const int mtrl_fab_transformation_sheet_collapse_spec = 2130837512;

      // aapt resource value: 0x7f020009
      public const int mtrl_fab_transformation_sheet_expand_spec = 2130837513;

      static Animator() {
        global::Android.Runtime.ResourceIdManager.UpdateIdValues();
      }

      private Animator() {
      }
    }

    public partial class Layout {

      // aapt resource value: 0x7f0b0000
      public const int Tabbar = 2131427328;

      // aapt resource value: 0x7f0b0001
      public const int Toolbar = 2131427329;

      static Layout() {
        global::Android.Runtime.ResourceIdManager.UpdateIdValues();
      }

      private Layout() {
      }
    }

    public partial class Style {

      static Style() {
        global::Android.Runtime.ResourceIdManager.UpdateIdValues();
      }

      private Style() {
      }
    }
  }
}
#pragma warning restore 1591
